/*
 * Draws red, green and blue debug lines of length 10 along x, y and z from the world origin, also
 * in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Grid : MonoBehaviour {

  float size = 10.0f;  
  void OnGUI(){
    Debug.DrawLine( Vector3.zero, Vector3.right * size, Color.red );
    Debug.DrawLine( Vector3.zero, Vector3.up * size, Color.green );
    Debug.DrawLine( Vector3.zero, Vector3.forward * size, Color.blue );
  }
}
