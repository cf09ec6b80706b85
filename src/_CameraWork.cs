/*
 * Places the object named "Main Camera" each frame from an eased position and look point. It
 * shakes the camera while shakeVal is positive, and otherwise pans it from the WASD keys or a
 * right-button drag. Panning moves this object and a CameraTarget object created in Start within
 * this object's plane, then adds the same world movement to the current and target values. SetX
 * snaps a value and SetXTo eases toward it.
 */
using UnityEngine;

public class _CameraWork : MonoBehaviour
{

    GameObject CameraTarget;

    public float shakeVal;

    Camera MainCamera;
    
    /// <summary>
    /// Position and target start equal, so nothing eases at startup.
    /// </summary>
    public Vector3 pos = new Vector3(-3.752552f, 8.142354f, 5.206284f);
    Vector3 posTo = new Vector3(-3.752552f, 8.142354f, 5.206284f);
    public Vector3 look = new Vector3(0.381211f, 1.516156f, -1.039153f);
    Vector3 lookTo = new Vector3(0.381211f, 1.516156f, -1.039153f);

    private float movespeed = 4.0f;

    // Use this for initialization
    void Awake()
    {
        MainCamera = GameObject.Find("Main Camera").camera;
    }
    void Start()
    {

        // カメラターゲットを定義
        CameraTarget = new GameObject("CameraTarget");

        // ターゲットの位置を設定
        CameraTarget.transform.position = new Vector3(0.381211f, 1.516156f, -1.039153f);

    }

    // Update is called once per frame
    void Update()
    {
        // A fixed factor of 0.1 closes 10% of the remaining gap each frame, so easing speed
        // follows frame rate.
        pos = Vector3.Lerp(pos, posTo, 0.1f);
        look = Vector3.Lerp(look, lookTo, 0.1f);
               
        //カメラを回転
        MainCamera.transform.position = pos;
        MainCamera.transform.LookAt(look);

       
        // No panning is read while shaking; the x and z offsets lie in [0, shakeVal) and y in half
        // that range, and the shake lasts about shakeVal / 0.1 frames.
        if (this.shakeVal > 0.0f)
        {
            //ふるふる
            float val_x = Random.Range(0, shakeVal);
            float val_y = Random.Range(0, shakeVal*0.5f);
            float val_z = Random.Range(0, shakeVal);
            MainCamera.transform.position += new Vector3(val_x, val_y, val_z);
            this.shakeVal -= 0.1f;
        }
        else
        {
            float move_X = 0;
            float move_Y = 0;

            if (Input.GetMouseButton(1))
            {
                // The factor of -3 moves the view against the direction of the drag.
                move_X = movespeed * Input.GetAxis("Mouse X") * -3.0f * Time.deltaTime;
                move_Y = movespeed * Input.GetAxis("Mouse Y") * -3.0f * Time.deltaTime;
            }

            // ++++++++++++++++++++++++++++++++++++++
            // カメラの移動
            // ++++++++++++++++++++++++++++++++++++++

            if (Input.GetKey("w"))
            {
                // Keys assign rather than add, so a pressed key overrides the mouse on its axis,
                // and s or a wins over w or d when both are held.
                move_Y = movespeed * Time.deltaTime;
            }
            if (Input.GetKey("s"))
            {
                move_Y = movespeed * -1.0f * Time.deltaTime;
            }
            if (Input.GetKey("d"))
            {
                move_X = movespeed * Time.deltaTime;
            }
            if (Input.GetKey("a"))
            {
                move_X = movespeed * -1.0f * Time.deltaTime;
            }

            // Moves this object in its own plane and applies the world movement to current and
            // target values, so easing in progress goes on.
            Vector3 p = transform.position;
            transform.Translate(move_X, move_Y, 0, transform);
            CameraTarget.transform.Translate(move_X, move_Y, 0, transform);
            p = transform.position - p;
            pos += p;
            posTo += p;
            look += p;
            lookTo += p;
        }
    }

    public Vector3 GetPosition()
    {
        return pos;

    }

    public void SetPosition(Vector3 v)
    {
        pos = posTo = v;
    }

    public void SetPositionTo(Vector3 v)
    {
        posTo = v;
    }

    public void SetLook(Vector3 v)
    {
        look = lookTo = v;
    }

    public void SetLookTo(Vector3 v)
    {
        lookTo = v;
    }

}
