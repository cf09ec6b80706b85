/*
 * Forwards each spawn call to the spawner component on one assigned object. Most calls pass this
 * object's current euler angles, so the spawned effects follow its facing. SpawnShotA instead
 * passes this object's transform, which becomes the parent of the shot.
 */
using UnityEngine;

[System.Serializable]
public class effect_spawner_controller : MonoBehaviour {
	
	public GameObject InsA;
	public GameObject InsB;
	public GameObject InsC;
	public GameObject InsD;
	public GameObject InsE;
	public GameObject InsF;
	public GameObject InsR_A;
	public GameObject InsR_B;
	public GameObject InsR_C;
	public GameObject InsShot_A;
	public GameObject InsSingleV_A;
	public GameObject InsSingleV_B;
	public GameObject InsSingleV_C;
	
	/// <summary>
	/// Each SpawnX method needs its matching field to hold an object with the right spawner
	/// component. The component is looked up again on every call.
	/// </summary>
	public void SpawnA(){
		effect_spawner spawney = InsA.GetComponent(typeof(effect_spawner)) as effect_spawner;
		spawney.createEffect(transform.eulerAngles);
	}
	public void SpawnB(){
		effect_spawner spawney = InsB.GetComponent(typeof(effect_spawner)) as effect_spawner;
		spawney.createEffect(transform.eulerAngles);
	}
	public void SpawnC(){
		effect_spawner spawney = InsC.GetComponent(typeof(effect_spawner)) as effect_spawner;
		spawney.createEffect(transform.eulerAngles);
	}
	public void SpawnD(){
		effect_spawner spawney = InsD.GetComponent(typeof(effect_spawner)) as effect_spawner;
		spawney.createEffect(transform.eulerAngles);
	}
	public void SpawnE(){
		effect_spawner spawney = InsE.GetComponent(typeof(effect_spawner)) as effect_spawner;
		spawney.createEffect(transform.eulerAngles);
	}
	public void SpawnF(){
		effect_spawner spawney = InsF.GetComponent(typeof(effect_spawner)) as effect_spawner;
		spawney.createEffect(transform.eulerAngles);
	}
	/// <summary>
	/// The round variants give every copy this rotation and then spread them in a ring.
	/// </summary>
	public void SpawnRoundA(){
		effect_spawner_round spawney = InsR_A.GetComponent(typeof(effect_spawner_round)) as effect_spawner_round;
		spawney.createEffect(transform.eulerAngles);
	}
	public void SpawnRoundB(){
		effect_spawner_round spawney = InsR_B.GetComponent(typeof(effect_spawner_round)) as effect_spawner_round;
		spawney.createEffect(transform.eulerAngles);
	}
	public void SpawnRoundC(){
		effect_spawner_round spawney = InsR_C.GetComponent(typeof(effect_spawner_round)) as effect_spawner_round;
		spawney.createEffect(transform.eulerAngles);
	}
	/// <summary>
	/// The shot copy takes this object's rotation and is parented to this object.
	/// </summary>
	public void SpawnShotA(){
		effect_spawner_shot spawney = InsShot_A.GetComponent(typeof(effect_spawner_shot)) as effect_spawner_shot;
		spawney.createEffect(gameObject.transform);
	}
	public void SpawnSingleVecA(){
		effect_spawner_singleVector spawney = InsSingleV_A.GetComponent(typeof(effect_spawner_singleVector)) as effect_spawner_singleVector;
		spawney.createEffect(transform.eulerAngles);
	}
	public void SpawnSingleVecB(){
		effect_spawner_singleVector spawney = InsSingleV_B.GetComponent(typeof(effect_spawner_singleVector)) as effect_spawner_singleVector;
		spawney.createEffect(transform.eulerAngles);
	}
	public void SpawnSingleVecC(){
		effect_spawner_singleVector spawney = InsSingleV_C.GetComponent(typeof(effect_spawner_singleVector)) as effect_spawner_singleVector;
		spawney.createEffect(transform.eulerAngles);
	}
	public void dummy(){
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
