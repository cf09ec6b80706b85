using UnityEngine;


public class CameraShakeSwitch___ : MonoBehaviour
{

    public float createShake;

    _CameraWork cameraWork;


    // Use this for initialization
    void Awake()
    {

    }
    void Start()
    {
        // Looks the camera up by the name "Main Camera"; renaming it breaks this.
        cameraWork = GameObject.Find("Main Camera").GetComponent<_CameraWork>();
    }

    // Update is called once per frame
    void Update()
    {

        // Keeps the shake at least at createShake every frame this object lives, never lowering a
        // larger one.
        if (cameraWork.shakeVal < createShake)
        {
            cameraWork.shakeVal = createShake;
        }
      
    }
}
