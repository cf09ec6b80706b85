/*
 * Effect tree. Awake makes sure this object and every descendant carry an Effect, and marks the
 * object as root only when its parent has no Effect. Each frame, roots run UpdateEffect down the
 * whole tree. IsAlive stays true while any animator, particle system or descendant in the tree is
 * still running. Start links a clone back to the sibling it was copied from, as its source.
 */
using UnityEngine;

namespace Dorratec{
public class Effect : MonoBehaviour {
  public int NUM = 1;
  public float LIFE = 1;
  public AnimationCurve generateCurve;

  float m_fTime = 0;
  public bool m_bIsRoot;
  /// <summary>
  /// Counts the instances UpdateEffect has spawned, so no more than NUM are created in total.
  /// </summary>
  int m_nGeneratedCount;
  public Effect m_rSrc;
  bool isEmitter = false;
  public float range = 0;

	// Use this for initialization
  void Awake(){
    AddEffectScript();
    m_bIsRoot = false;
    Transform parent = transform.parent;
    // Root when there is no parent or the parent carries no Effect.
    if( parent == null || ( parent && parent.GetComponent<Effect>() == null ) ){
      m_bIsRoot = true;

    }
  }

  void Start () {
    //Something like search copy src.
    if( transform.parent ){
      for( int i = 0; i < transform.parent.childCount; i++ ){
        Transform t = transform.parent.GetChild(i);
        // Instantiate names copies with a (Clone) suffix, so a sibling whose name plus that suffix
        // matches this name becomes the source.
        if( t.name + "(Clone)" == name ){
          Debug.Log( "find!!!!!!" );
          m_rSrc = t.GetComponent<Effect>();
          break;
        }
        
      }
    }
  }
	// Update is called once per frame
	void Update () {
    if( m_bIsRoot ){
      UpdateEffect();
    }
	}


  public void UpdateEffect(){
    if( !m_bIsRoot ){
      Effect eParent = transform.parent.GetComponent<Effect>();
      // Spawning needs both this object and its parent to be non-root, and the parent to have a
      // source.
      if( !eParent.m_bIsRoot ){
        if( eParent.m_rSrc ){
          // Creates only the shortfall, e.g. NUM 3 with 1 already made creates 2.
          int numToGenerate = NUM - m_nGeneratedCount;
          for( int i = 0; i < numToGenerate; i++ ){
            //生成
            Vector3 vPos = transform.position;

            vPos += new Vector3( Random.Range( -range, range ), 0, Random.Range( -range, range ) );


            string path = "";

            Object obj = Resources.Load( path, typeof( GameObject ) );
            Effect e = ( (GameObject)Instantiate(obj) ).GetComponent<Effect>();
            e.transform.localScale = transform.localScale;
            e.transform.parent = transform.parent;
            e.gameObject.SetActive(true);
            m_nGeneratedCount++;
          }
        }
      }
    }

    // The recursion needs every child to carry an Effect, which AddEffectScript sets up in Awake.
    for( int i = 0; i < transform.childCount; i++ ){
      transform.GetChild(i).GetComponent<Effect>().UpdateEffect();
    }
  }

  void LateUpdate(){
    m_fTime += Utils.GetDeltaTime();
  }

  public bool IsAlive(){
    Animator animator = GetComponent<Animator>();
    if( animator ){
      AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
      // normalizedTime below 1 means the current state on layer 0 has not finished its first pass.
      if( stateInfo.normalizedTime < 1 ){
        return true;
      }
    }
    if( particleSystem && particleSystem.IsAlive() ){
      return true;
    }

    for( int i = 0; i < transform.childCount; i++ ){
      if( transform.GetChild(i).GetComponent<Effect>().IsAlive() ){ 
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Adds an Effect to this object and to each descendant that lacks one, recursing depth first.
  /// </summary>
  public void AddEffectScript(){

    if( !gameObject.GetComponent<Effect>() ) gameObject.AddComponent<Effect>();
    for( int i = 0; i < transform.childCount; i++ ){
      Effect eChild = transform.GetChild(i).GetComponent<Effect>();
      if( !eChild )eChild = transform.GetChild(i).gameObject.AddComponent<Effect>();
      eChild.AddEffectScript();
    }

  }
}

}
