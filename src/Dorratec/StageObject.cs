/*
 * Component on every placed chip, object and event. It keeps the grid index the Stage files it
 * under and plays two timed animations in Update. StartQuake raises it by one chip height with
 * jitter and camera shake. StartBreak sinks and shrinks it, then destroys it.
 */
using UnityEngine;

namespace Dorratec {
	public class StageObject : MonoBehaviour {

		// エディタで設定するプレハブ
		public GameObject PREFAB = null;

		// 障害物の判定
		public bool IS_OBSTACLE = true;
		// イベント発火時間
		public int DURATION = -1;

		// 隆起中ならtrue
		private bool m_bQuake = false;
		// 隆起中移動先
		private Vector3 m_vMoveTo = Vector3.zero;
		// 隆起時のスピード
		private float m_fQuakeSpeed = 1.0f;
		// 崩壊中ならtrue
		private bool m_bBreak = false;
		// 崩壊時間
		private float m_fBreakTime = 0;

		// OBJECT : フィールド系のマテリアル
		private Material m_rWindMaterial = null;

		// インデックス / 基本的にはAndroidと統一
		private INT3 m_n3Index = new INT3();

		//--------------------------------------------------------------------------------
		void Awake () {
			// The assigned prefab is spawned as a child with the same position, rotation and
			// scale.
			if(PREFAB){
				GameObject obj = Instantiate(PREFAB, transform.position, transform.rotation) as GameObject;
				obj.name = PREFAB.name;
				obj.transform.parent = transform;
				obj.transform.localScale = transform.localScale;
			}

			// なんかフィールド本体っぽいものだったら処理
			if(renderer
			&& renderer.material
			&& renderer.material.shader.name.IndexOf ("fieldAlphaCutOutAnimate") != -1){
				m_rWindMaterial = renderer.material;
			}
			// Any name containing grass, case-sensitive, is never an obstacle.
			if(name.Contains("grass")){
				IS_OBSTACLE = false;
			}
		}

		//--------------------------------------------------------------------------------
	    // Use this for initialization
	    void Start () {
	    }

		//--------------------------------------------------------------------------------
	    // Update is called once per frame
	    void Update () {
			// Breaking takes priority over quaking when both are set.
			if(m_bBreak){
				Vector3 pos = Utils.IndexToGroundPosition( GetIndex() );
				pos.x += Random.Range(-0.1f, 0.1f);
				pos.z += Random.Range(-0.1f, 0.1f);
				
				// Sinks 2 units per second of break time from the ground position, with up to 0.1
				// jitter in x and z each frame; at 0.5 seconds it is destroyed, about 1 unit down.
				pos.y += -2.0f * m_fBreakTime;
				
				transform.position = pos;
				transform.localScale -= Vector3.one * Time.deltaTime;
				
				if(0.5f <= m_fBreakTime){
					Destroy();
				}
		        m_fBreakTime += Utils.GetDeltaTime();
			} else if(m_bQuake){
				Vector3 pos = transform.position;
				
				pos.x = m_vMoveTo.x + Random.Range(-0.1f, 0.1f);
				pos.z = m_vMoveTo.z + Random.Range(-0.1f, 0.1f);
				// Rises by speed units per second; once at or past the target height it snaps
				// exactly to the target and stops.
				pos.y += m_fQuakeSpeed * Utils.GetDeltaTime();
				
				if(m_vMoveTo.y <= pos.y){
					pos = m_vMoveTo;
					m_bQuake = false;
				}
				
				transform.position = pos;
				
				// Needs a CameraWork component on the main camera; the shake is set on every frame
				// of the rise.
				Camera.main.GetComponent<CameraWork>().shakeVal = 0.1f;
			}
	    }

		//--------------------------------------------------------------------------------
		void OnGUI(){
		}
		
		//--------------------------------------------------------------------------------
		public void Destroy()
		{
			// Destroys the whole GameObject, not just this component.
			Destroy (this.gameObject);
		}

		//--------------------------------------------------------------------------------
		public void StartBreak()
		{
			m_bBreak = true;
			m_fBreakTime = 0;
		}

		//--------------------------------------------------------------------------------
		public void StartQuake(float speed)
		{
			m_bQuake = true;
			m_fQuakeSpeed = speed;
			
			// The target is one chip height above the current position, so a second call mid-rise
			// aims from wherever the object has reached.
			m_vMoveTo = GetPosition() + new Vector3(0, Constants.fChipHeight, 0);
		}

		//--------------------------------------------------------------------------------
		public INT3 GetIndex(){
			return m_n3Index;
		}
		
		//--------------------------------------------------------------------------------
		public void SetIndex(INT3 id){
			m_n3Index = id;
		}

		//--------------------------------------------------------------------------------
		public Vector3 GetPosition(){
			return this.gameObject.transform.position;
		}

		//--------------------------------------------------------------------------------
		public Vector3 GetFloor(){
			return this.gameObject.transform.position + new Vector3(0, Constants.fChipHeight, 0);
		}
	}
}
