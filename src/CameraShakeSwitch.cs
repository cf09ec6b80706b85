using UnityEngine;


public class CameraShakeSwitch : MonoBehaviour
{

    /// <summary>
    /// While this object exists the camera shake never falls below this value.
    /// </summary>
    public float createShake;

    Dorratec.CameraWork cameraWork;


    // Use this for initialization
    void Awake()
    {

    }
    void Start()
    {
        // Needs the main camera to carry CameraWork, or Update throws.
        cameraWork = Camera.main.GetComponent<Dorratec.CameraWork>();
    }

    // Update is called once per frame
    void Update()
    {

        // Only raises the shake, so a stronger shake set elsewhere is kept.
        if (cameraWork.shakeVal < createShake)
        {
            cameraWork.shakeVal = createShake;
        }

    }
}
