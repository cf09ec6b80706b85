/*
 * After each frame's updates, also in edit mode, copies the main camera's transform and projection
 * settings onto this object's camera so both render the same view.
 */
using UnityEngine;

namespace Dorratec{
[ExecuteInEditMode]
public class FollowMainCamera : MonoBehaviour {

  
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
  void LateUpdate(){
    if( Camera.main ){
      transform.position = Camera.main.transform.position;
      transform.rotation = Camera.main.transform.rotation;

      camera.isOrthoGraphic = Camera.main.isOrthoGraphic;
      camera.orthographicSize = Camera.main.orthographicSize;
      camera.fieldOfView = Camera.main.fieldOfView;
      camera.nearClipPlane = Camera.main.nearClipPlane;
      camera.farClipPlane = Camera.main.farClipPlane;
    }
  }

}

}
