using UnityEngine;

[System.Serializable]
public class test_moveBehavior : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Moves one unit per second along its forward axis.
		transform.position = transform.position + transform.forward * Time.deltaTime;
	}
}
