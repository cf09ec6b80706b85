/*
 * Drives an orbiting orthographic camera for a demo scene: middle-drag turns the view, the wheel
 * zooms, and each left click adds a point wind at a random spot.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dorratec
{
	public class dorratecHowTo : MonoBehaviour
	{
		private CameraWork	cameraWork = null;
		private float size = 3;
		private float dist = 30;
		private Vector3 euler = new Vector3( 45, 135, 0 );
		
		void Start()
		{
			// Needs an object named "Main Camera" carrying a CameraWork component, or Update fails
			// on the null reference.
			cameraWork = GameObject.Find("Main Camera").GetComponent<CameraWork>();
			Singleton<WindMgr>.Instance.AddDirectionalWind( new Vector3( 0.5f, 0.0f, 0.5f ), 0.1f, 0.0f );
		}
		
		// Update is called once per frame
		void Update()
		{
			
			if( Input.GetMouseButton(2) )
			{
				euler.x += Input.GetAxis( "Mouse Y" ) * 10;
				euler.y += Input.GetAxis( "Mouse X" ) * 10;
			}
			// Keeps the camera between almost straight above the focus (1) and level with it (90).
			euler.x = Mathf.Clamp( euler.x, 1f, 90f );
			size -= Input.GetAxis( "Mouse ScrollWheel" ) * 10.0f;
			size = Mathf.Clamp( size, 1.0f, 10.0f );
			Vector3 pos = new Vector3( 0.0f, 1.0f, 0.0f );
			// Places the camera 30 units from the focus along the rotated up vector.
			cameraWork.SetPositionTo( pos + Quaternion.Euler( euler ) * Vector3.up * dist );
			cameraWork.SetLook( pos );
			Camera.main.orthographicSize = size;

			if( Input.GetMouseButtonDown(0) )
			{
				Singleton<WindMgr>.Instance.AddPointWind( new Vector3( Random.Range(-10f, 10f), 0.0f, Random.Range(-10f, 10f) ), 10.0f, 5.0f );
			}
		}

		void OnGUI()
		{
		}
	}
}
