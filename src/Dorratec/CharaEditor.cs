/*
 * Scene controller for looking at a Unit. A right mouse drag orbits the camera, a middle drag pans
 * it on the horizontal plane and the scroll wheel changes its size, and all of these are passed to
 * CameraWork as targets each frame. Update also finds the scene's Unit, and OnGUI lists that
 * unit's spells as buttons on the right edge, each triggering its spell.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace Dorratec{
public class CharaEditor : MonoBehaviour {
  Unit m_Unit;

  CameraWork cameraWork;
  /// <summary>
  /// Value passed to CameraWork's size setters, kept within 1..10.
  /// </summary>
  float cameraSize = 2.0f;
  float cameraDist = 10.0f;
  Vector3 cameraBasePosition = new Vector3( 0, 1, 0 );
  /// <summary>
  /// Orbit Euler angles; the x angle is clamped to 1..90.
  /// </summary>
  Vector3 cameraBaseAngle = new Vector3( 45, 135, 0 );

  // Use this for initialization
  void Start () {
    cameraWork = Utils.SafeAddComponent( Camera.main.gameObject, "CameraWork" ) as CameraWork;
    cameraWork.SetSize( cameraSize );
    // The camera sits cameraDist units from the base point, along up rotated by the orbit angles,
    // and looks back at that point.
    cameraWork.SetPosition( cameraBasePosition + Quaternion.Euler( cameraBaseAngle ) * Vector3.up * cameraDist );
    cameraWork.SetLook( cameraBasePosition );
  }


	// Update is called once per frame
	void Update () {
    MoveCamera();

    m_Unit = FindObjectOfType<Unit>();

    if( !m_Unit ) return;
	}

  void MoveCamera(){
    if( Input.GetMouseButton( 1 ) ){
      cameraBaseAngle.x += Input.GetAxis( "Mouse Y" ) * 10;
      cameraBaseAngle.y += Input.GetAxis( "Mouse X" ) * 10;
    }
    if( Input.GetMouseButton( 2 ) ){
      float y = cameraBasePosition.y;
      cameraBasePosition -= Camera.main.transform.right * Input.GetAxis( "Mouse X" );
      cameraBasePosition -= Camera.main.transform.forward * Input.GetAxis( "Mouse Y" );
      // Restoring the height keeps panning on a horizontal plane even when the camera looks down.
      cameraBasePosition.y = y;
    }
    cameraBaseAngle.x = Mathf.Clamp( cameraBaseAngle.x, 1, 90 );

    cameraSize -= Input.GetAxis( "Mouse ScrollWheel" ) * 10.0f;
    cameraSize = Mathf.Clamp( cameraSize, 1, 10 );


    cameraWork.SetPositionTo( cameraBasePosition + Quaternion.Euler( cameraBaseAngle ) * Vector3.up * cameraDist );
    cameraWork.SetLookTo( cameraBasePosition );
    cameraWork.SetSizeTo( cameraSize );
  }
  void OnGUI(){
    if( !m_Unit ) return;

    int w = Screen.width;
    for( int i = 0; i < m_Unit.GetNumSpells(); i++ ){
      Spell s = m_Unit.GetSpell(i);
      if( GUI.Button( new Rect( w-100, i*50, 100, 50 ), s.name ) ){
        // Triggers spell i with an empty INT3 list and a zero INT3.
        m_Unit.SetActData( new List<INT3>(), i, new INT3( 0, 0, 0 ) );
      }
    }


  }


}

}
