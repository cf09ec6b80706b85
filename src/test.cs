using UnityEngine;

public class test : MonoBehaviour
{

    public Quaternion   qt = Quaternion.identity;

    // Use this for initialization
    void Start()
    {
    
    }
    
    // Update is called once per frame
    void Update()
    {
        // Overwrites the rotation every frame, so other rotation changes do not persist.
        transform.rotation = qt;
    }


}
