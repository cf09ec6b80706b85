/*
 * Spawns CreateNumber copies of instance as children of this object, each with an evenly spaced
 * angle around a ring in the spawner's local XY plane. Each call to Update turns the spawner to
 * face the main camera, keeping its roll, then compacts the tracking arrays and, if Move is set,
 * moves each copy outward along its ring direction. The arrays ins, speed_ and vec_ share an
 * index.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class effect_spawner_round : MonoBehaviour {
	
	public GameObject instance;
	//spawnの数
	public int CreateNumber = 1;
	//最大で存在できる数
	public int MaxNumber = 1;
	
	//移動機能
	public bool Move;
	public float speed;
	public float accel;
	public bool dontGoBelowZero = true;
	
	//カメラ参照
	public Camera cameraToLookAt;
	
	//アルゴリズム
	private GameObject[] ins;
	private int num = 0;
	private float[] speed_;
	private Vector3[] vec_;
	
	// Use this for initialization
	void Start () {
		ins = new GameObject[MaxNumber];
		speed_ = new float[MaxNumber];
		vec_ = new Vector3[MaxNumber];
		cameraToLookAt = GameObject.Find("Main Camera").camera;
	}
	
	// Update is called once per frame
	void Update () {
		
		Vector3 prevEuler = transform.eulerAngles;
		transform.LookAt(cameraToLookAt.transform);
		// Putting back the earlier z keeps the ring's spin while the spawner faces the camera.
		transform.eulerAngles = new Vector3(transform.eulerAngles.x,transform.eulerAngles.y,prevEuler.z);
		
		clean();
		if(Move == true)Movef();
	}
	
	public void createEffect(Vector3 eul){
		for(int i = 0;i < CreateNumber ; i++){
			ins[num] = Instantiate(instance, transform.position, Quaternion.Euler(eul)) as GameObject;
			// The copies are parented so that they turn with the spawner as it faces the camera.
			ins[num].transform.parent = transform;
			
			// The ring angle is 360/CreateNumber times i. For example, CreateNumber = 4 gives 0°,
			// 90°, 180° and 270°.
			float pointing_angles = 360f/CreateNumber;
			pointing_angles = pointing_angles * i;
			Vector3 e = transform.eulerAngles;
			// The spawner's own roll is set to each angle, so after the loop it holds the last
			// copy's angle.
			e.z = pointing_angles;
			transform.eulerAngles = e;
		
			
				
				if(Move == true){
					speed_[num] = speed;
					pointing_angles = pointing_angles * Mathf.PI/180;
					// This is the unit direction in local XY. For example, 90° gives (0,1,0).
					vec_[num] = new Vector3(Mathf.Cos(pointing_angles),Mathf.Sin(pointing_angles),0);
					vec_[num] = Vector3.Normalize(vec_[num]);
				}
				num++;
		}
	}
	
	public void Movef(){
		int n = 0;
		foreach(GameObject ua in ins){
			if(ua != null){
				// Moves along each instance's ring direction, in the ring's plane, at its own speed.
				ua.transform.position = ua.transform.position + (transform.TransformDirection(vec_[n]) * speed_[n] * Time.deltaTime);
				speed_[n] = speed_[n] + (accel * Time.deltaTime);
				if(dontGoBelowZero && speed_[n] < 0) speed_[n] = 0;
				n++;//これが前にあったりするとnが本来より1大きくなって例外を吐かれる。
			}
		}
		num = n;
	}
	
	public void dummy(){}
	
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
