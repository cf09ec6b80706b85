using UnityEngine;

namespace Dorratec{
public class GrassShader : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
    // Feeds the wind at this object's position to the material each frame.
    renderer.material.SetVector( "_Wind", Singleton<WindMgr>.Instance.GetWind( transform.position ) );
	}
}
}
