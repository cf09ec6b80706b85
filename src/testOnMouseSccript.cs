using UnityEngine;

public class testOnMouseSccript : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Logs a message when OnMouseCommand is called on this object.
	/// </summary>
	void OnMouseCommand () {
		print("hey YO!");
	}
}
