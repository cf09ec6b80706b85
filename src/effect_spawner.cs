/*
 * Spawns CreateNumber copies of instance per createEffect call and tracks them in three parallel
 * arrays of MaxNumber slots that share an index: ins, speed_ and vec_. Each call to Update first
 * compacts the arrays, removing destroyed copies, and then, if Move is set, moves the survivors.
 * Each copy can get a random or a fixed position and rotation offset, an optional scale, and a
 * straight-line path with acceleration.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class effect_spawner : MonoBehaviour {
	
	public GameObject instance;
	//spawnの数
	public int CreateNumber = 1;
	//最大で存在できる数
	public int MaxNumber = 1;
	
	//以下ランダム非適応
		public bool randPos;
		public bool fixPos;
		public Vector3 minPos = new Vector3(0,0,0);
		public Vector3 maxPos = new Vector3(0,0,0);
		
		public bool randRot;
		public bool fixRot;
		public Vector3 minRot = new Vector3(0,0,0);
		public Vector3 maxRot = new Vector3(0,0,0);
		
		public bool scaling;
		public Vector3 scale = new Vector3(1,1,1);
	//ここまで
	
	//移動機能
	public bool Move;
	public float speed;
	public float accel;
	public bool dontGoBelowZero = true;
	public bool parenting = true;
	
	//アルゴリズム
	private GameObject[] ins;
	/// <summary>
	/// This is the next free slot. clean and Movef reset it to the number of live entries.
	/// </summary>
	private int num = 0;
	private float[] speed_;
	private Vector3[] vec_;
	
	// Use this for initialization
	void Start () {
		// The arrays are sized once here. Each createEffect call writes CreateNumber entries
		// starting at num, so num plus CreateNumber must stay within MaxNumber.
		ins = new GameObject[MaxNumber];
		speed_ = new float[MaxNumber];
		vec_ = new Vector3[MaxNumber];
	}
	
	// Update is called once per frame
	void Update () {
		// clean runs first, so the live entries are packed at the front when Movef indexes them.
		clean();
		if(Move == true)Movef();
	}
	
	public void createEffect(Vector3 eul){
		for(int i = 0;i < CreateNumber ; i++){
			ins[num] = Instantiate(instance, transform.position, Quaternion.Euler(eul)) as GameObject;
			if(scaling)ins[num].transform.localScale = scale;
			if(parenting)ins[num].transform.parent = transform;
			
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
					// The world-axis offset is rotated about the spawner by the spawner's
					// rotation, so the offset acts in the spawner's local frame. For example, with
					// a 90° yaw, an offset of (1,0,0) becomes (0,0,-1).
					ins[num].transform.position = transform.position + Quaternion.Euler(transform.eulerAngles) * ( ins[num].transform.position  - transform.position );
				}

				// Rotation offsets are added to eul, not to the spawner's own rotation.
				ins[num].transform.eulerAngles = eul;
				if(randRot == true){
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
				
				// A fixed offset of exactly minPos is added after any random offset and is rotated
				// into the spawner frame in the same way.
				if(fixPos == true){
					Vector3 p = ins[num].transform.position;
					p.x = ins[num].transform.position.x + minPos.x;
					ins[num].transform.position = p;
					p = ins[num].transform.position;
					p.y = ins[num].transform.position.y + minPos.y;
					ins[num].transform.position = p;
					p = ins[num].transform.position;
					p.z = ins[num].transform.position.z + minPos.z;
					ins[num].transform.position = p;
					ins[num].transform.position = transform.position + Quaternion.Euler(transform.eulerAngles) * ( ins[num].transform.position  - transform.position );
				}
				if(fixRot == true){
					Vector3 r = ins[num].transform.eulerAngles;
					r.x = ins[num].transform.eulerAngles.x + minRot.x;
					ins[num].transform.eulerAngles = r;
					r = ins[num].transform.eulerAngles;
					r.y = ins[num].transform.eulerAngles.y + minRot.y;
					ins[num].transform.eulerAngles = r;
					r = ins[num].transform.eulerAngles;
					r.z = ins[num].transform.eulerAngles.z + minRot.z;
					ins[num].transform.eulerAngles = r;
				}
				if(Move == true){
					speed_[num] = speed;
					// The path is the unit direction from the spawner to the copy. With no
					// position offset this vector is zero, and the copy stays still.
					vec_[num] = ins[num].transform.position - transform.position;
					vec_[num] = Vector3.Normalize(vec_[num]);
				}
				num++;
		}
	}
	
	public void Movef(){
		int n = 0;
		foreach(GameObject ua in ins){
			if(ua != null){
				ua.transform.position = ua.transform.position + (vec_[n] * speed_[n] * Time.deltaTime);
				// Speed changes by accel per second. For example, with a speed of 2 and an accel
				// of -4, the speed reaches 0 after 0.5 s and is clamped there if dontGoBelowZero
				// is set.
				speed_[n] = speed_[n] + (accel * Time.deltaTime);
				if(dontGoBelowZero && speed_[n] < 0) speed_[n] = 0;
				n++;//これが前にあったりするとnが本来より1大きくなって例外を吐かれる。
			}
		}
		num = n;
	}
	
	public void dummy(){}
	
	/// <summary>
	/// For each null entry, this removes index n from all three arrays and pads them back to
	/// MaxNumber, so the live entries shift down and keep their speed and direction. For example,
	/// [A,null,B] becomes [A,B,null] with num = 2.
	/// </summary>
	public void clean(){
		int n = 0;
		foreach(GameObject ua in ins){
			if(ua == null){
				UnityScript.Lang.Array ary_ = new UnityScript.Lang.Array((IEnumerable)ins);
				ary_.RemoveAt(n);
				// Restoring the length keeps indexes up to MaxNumber-1 valid for createEffect.
				ary_.length = MaxNumber;
				ins = ary_.ToBuiltin(typeof(GameObject)) as GameObject[];
				ary_ = new UnityScript.Lang.Array((IEnumerable)speed_);
				ary_.RemoveAt(n);
				ary_.length = MaxNumber;
				speed_ = ary_.ToBuiltin(typeof(float)) as float[];
				ary_ = new UnityScript.Lang.Array((IEnumerable)vec_);
				ary_.RemoveAt(n);
				ary_.length = MaxNumber;
				vec_ = ary_.ToBuiltin(typeof(Vector3)) as Vector3[];
			}else{
				n++;
			}
		}
		num = n;
	}
}
