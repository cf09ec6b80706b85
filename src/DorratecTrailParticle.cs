using UnityEngine;

/// <summary>
/// Has no behaviour; it only marks objects by its presence.
/// </summary>
public class DorratecTrailParticle : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
}
