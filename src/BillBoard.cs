/*
 * Turns this object toward the main camera every frame, either by yaw only (billboardY == 1) or by
 * a full turn that may keep the object's own roll.
 */
using UnityEngine;

[System.Serializable]
public class BillBoard : MonoBehaviour {

	public Camera cameraToLookAt;
	public int billboardY;
	public int rotate = 1;
	public Vector3 defaultv;

	// Use this for initialization
	void Start () {
		cameraToLookAt = GameObject.Find("Main Camera").camera;
		defaultv = transform.eulerAngles;
	
	}
	
	// Update is called once per frame
	void Update () {
		if(billboardY == 1){
			// The target is the camera's x and z at the object's own height. For example, a camera
			// at (4,10,0) and an object at (0,2,0) give a target of (4,2,0).
			Vector3 v = cameraToLookAt.transform.position - transform.position;
			v.x = v.z = 0;
			transform.LookAt(cameraToLookAt.transform.position - v);
			Vector3 e = transform.eulerAngles;
			e.x = defaultv.x;
			transform.eulerAngles = e;
			e = transform.eulerAngles;
			e.z = 0;
			transform.eulerAngles = e;
		}else{
			Vector3 v = transform.eulerAngles;
			transform.LookAt(cameraToLookAt.transform);
			if(rotate == 1)transform.eulerAngles = new Vector3(transform.eulerAngles.x,transform.eulerAngles.y,v.z);
		}
	}
}
