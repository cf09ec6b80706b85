/*
 * Spawns CreateNumber children of instance, with optional random position and rotation offsets. If
 * Move is set, all copies move along one shared direction, vec, which is turned by the spawner's
 * current rotation on every frame. Each call to Update first compacts the parallel arrays ins and
 * speed_, removing destroyed copies, and then moves the survivors with per-copy speed and
 * acceleration.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class effect_spawner_singleVector : MonoBehaviour {
	
	public GameObject instance;
	//spawnの数
	public int CreateNumber = 1;
	//最大で存在できる数
	public int MaxNumber = 1;
	
	//以下ランダム非適応

		
		public bool randPos;
		public Vector3 minPos = new Vector3(0,0,0);
		public Vector3 maxPos = new Vector3(0,0,0);
		
		public bool randRot;
		public Vector3 minRot = new Vector3(0,0,0);
		public Vector3 maxRot = new Vector3(0,0,0);
		
	//ここまで
	
	//移動機能
	public bool Move;
	public float speed;
	public float accel;
	public bool dontGoBelowZero = true;
	/// <summary>
	/// This is one direction shared by all copies, given in the spawner's local frame. It is
	/// normalized when createEffect runs with Move set.
	/// </summary>
	public Vector3 vec;
	
	//アルゴリズム
	private GameObject[] ins;
	private int num = 0;
	private float[] speed_;
	
	// Use this for initialization
	void Start () {
		ins = new GameObject[MaxNumber];
		speed_ = new float[MaxNumber];
	}
	
	// Update is called once per frame
	void Update () {
		clean();
		if(Move == true)Movef();
	}
	
	public void createEffect(Vector3 eul){
		for(int i = 0;i < CreateNumber ; i++){
			ins[num] = Instantiate(instance, transform.position, Quaternion.Euler(eul)) as GameObject;
			ins[num].transform.parent = transform;
			
			if(randPos == true){
					Vector3 p = ins[num].transform.position;
					p.x = ins[num].transform.position.x + Random.Range(minPos.x,maxPos.x);
					ins[num].transform.position = p;
					p = ins[num].transform.position;
					p.y = ins[num].transform.position.y + Random.Range(minPos.y,maxPos.y);
					ins[num].transform.position = p;
					p = ins[num].transform.position;
					p.z = ins[num].transform.position.z + Random.Range(minPos.z,maxPos.z);
					ins[num].transform.position = p;
					// The random offset is rotated about the spawner by the spawner's rotation, so
					// it acts in the spawner's local frame.
					ins[num].transform.position = transform.position + Quaternion.Euler(transform.eulerAngles) * ( ins[num].transform.position  - transform.position );
			}
			
				if(randRot == true){
					// The rotation is reset to eul before the random angles are added to it.
					ins[num].transform.eulerAngles = eul;
					Vector3 r = ins[num].transform.eulerAngles;
					r.x = ins[num].transform.eulerAngles.x + Random.Range(minRot.x,maxRot.x);
					ins[num].transform.eulerAngles = r;
					r = ins[num].transform.eulerAngles;
					r.y = ins[num].transform.eulerAngles.y + Random.Range(minRot.y,maxRot.y);
					ins[num].transform.eulerAngles = r;
					r = ins[num].transform.eulerAngles;
					r.z = ins[num].transform.eulerAngles.z + Random.Range(minRot.z,maxRot.z);
					ins[num].transform.eulerAngles = r;
				}
				
				if(Move == true){
					speed_[num] = speed;
					// Normalizing here changes the public field itself. A zero vec stays zero, and
					// the copies do not move.
					vec = Vector3.Normalize(vec);
				}
				num++;
		}
	}
	
	public void Movef(){
		int n = 0;
		foreach(GameObject ua in ins){
			if(ua != null){
				// The direction is turned by the spawner's rotation on every frame, so turning the
				// spawner bends the path of every live copy. For example, with vec = (0,0,1) and a
				// 90° yaw, the copies move along (1,0,0).
				ua.transform.position = ua.transform.position + (Vector3.Normalize(Quaternion.Euler(transform.eulerAngles) * vec) * speed_[n] * Time.deltaTime);
				speed_[n] = speed_[n] + (accel * Time.deltaTime);
				if(dontGoBelowZero && speed_[n] < 0) speed_[n] = 0;
				n++;//これが前にあったりするとnが本来より1大きくなって例外を吐かれる。
			}
		}
		num = n;
	}
	
	public void dummy(){}
	
	/// <summary>
	/// For each null entry, this removes index n from both arrays and pads them back to MaxNumber,
	/// so the speeds stay paired with their copies.
	/// </summary>
	public void clean(){
		int n = 0;
		foreach(GameObject ua in ins){
			if(ua == null){
				UnityScript.Lang.Array ary_ = new UnityScript.Lang.Array((IEnumerable)ins);
				ary_.RemoveAt(n);
				ary_.length = MaxNumber;
				ins = ary_.ToBuiltin(typeof(GameObject)) as GameObject[];
				ary_ = new UnityScript.Lang.Array((IEnumerable)speed_);
				ary_.RemoveAt(n);
				ary_.length = MaxNumber;
				speed_ = ary_.ToBuiltin(typeof(float)) as float[];
			}else{
				n++;
			}
		}
		num = n;
	}
}
