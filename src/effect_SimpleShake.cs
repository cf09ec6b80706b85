/*
 * Every interval seconds, moves the object to its start position plus one random offset.
 */
using UnityEngine;

[System.Serializable]
public class effect_SimpleShake : MonoBehaviour {
	
	public float shakeVal;
	public float interval;
	private float timer;
	
	private Vector3 pos;
	
	// Use this for initialization
	void Start () {
		pos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		if(timer > 0){timer -= Time.deltaTime;
		}else{
		// One value in the range ±shakeVal is added to x, y and z alike. For example, an offset of
		// 0.2 moves the object by (0.2,0.2,0.2).
		float offset = Random.Range(shakeVal,-1*shakeVal);
		Vector3 p = transform.position;
		p.x = (pos.x + offset);
		transform.position = p;
		p = transform.position;
		p.y = (pos.y + offset);
		transform.position = p;
		p = transform.position;
		p.z = (pos.z + offset);
		transform.position = p;
		timer = this.interval;
		}
	}
}
