using UnityEngine;

[System.Serializable]
public class effect_delete : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Destroy completes at frame end; spawners then see null and compact.
	/// </summary>
	public void Delete(){
		Destroy(gameObject);
	}
}
