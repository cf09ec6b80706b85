/*
 * Orbits the camera with a left-button drag by keeping its position target 10 units from the
 * current look point along a rotated up vector, and zooms with the scroll wheel.
 */
using UnityEngine;

public class _HowTo : MonoBehaviour
{

    _CameraWork cameraWork;
    Camera MainCamera;

    float size = 3;

    Vector3 euler = new Vector3(45, 135, 0);

    // Use this for initialization
    void Start ()
    {
        cameraWork = GameObject.Find("Main Camera").GetComponent<_CameraWork>();
        MainCamera = GameObject.Find("Main Camera").camera;
    }
	
	// Update is called once per frame
	void Update ()
    {

        if (Input.GetMouseButton(0))
        {
            euler.x += Input.GetAxis("Mouse Y") * 10.0f;
            euler.y += Input.GetAxis("Mouse X") * 10.0f;            
        }
        // A pitch of 90 puts the camera level with the look point, and a pitch of 1 puts it almost
        // straight above it.
        euler.x = Mathf.Clamp(euler.x, 1.0f, 90.0f);

        Vector3 now = cameraWork.look;

        cameraWork.SetPositionTo(now + Quaternion.Euler(euler)* Vector3.up * 10);
        this.cameraWork.SetLook(now);


        size -= Input.GetAxis("Mouse ScrollWheel") * 2.0f;
        // Zoom size stays between 1 and 10.
        size = Mathf.Clamp(size, 1.0f, 10.0f);
        MainCamera.orthographicSize = size;
    }
}
