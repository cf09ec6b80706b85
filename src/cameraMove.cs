/*
 * Orbits the camera around a CameraTarget object that it creates. Each frame it eases the stored
 * height toward the ground under the target, then pans the target from WASD or a middle-button
 * drag and pins it at that height. A left-button drag turns the orbit angles. The camera is then
 * placed radius units out along the orbit offset, aimed at the target, and shaken if needed.
 */
using UnityEngine;

public class cameraMove : MonoBehaviour {

    GameObject CameraTarget;
    public float height;
    public float shakeVal;
    float movespeed = 6.0f;
    public float radius = 20.0f;
    public Vector3 radian = new Vector3(-100.5f, 0.25f, 0.0f);

    public Vector3 pos = new Vector3(-0.0f, 0.5f, -0.5f);

	// Use this for initialization
    void Start()
    {

        // カメラターゲットを定義
        CameraTarget = new GameObject("CameraTarget");

        // ターゲットの位置を設定
        CameraTarget.transform.position = new Vector3(0.0f, 0.0f, 1.0f);
        
        // Builds pos from the starting angles, so the first frame uses them rather than the
        // field's initial value.
        rotation();
    }

    // Update is called once per frame
    void Update()
    {
        float move_X = 0;
        float move_Y = 0;
        
        rayHeight();
       
        if (Input.GetAxis("Mouse ScrollWheel") != 0.0f)
        {
            // Scrolling up shrinks radius, which zooms in both the orbit distance and the
            // orthographic size, down to 1 so the camera stays on its side of the target.
            radius = Mathf.Max(radius - Input.GetAxis("Mouse ScrollWheel")*3.0f, 1.0f);
            Camera.main.orthographicSize = radius; 
        }

        if (Input.GetMouseButton(2))
        {
            move_X = movespeed * Input.GetAxis("Mouse X") * -3.0f * Time.deltaTime;
            move_Y = movespeed * Input.GetAxis("Mouse Y") * -3.0f * Time.deltaTime;
        }

        // ++++++++++++++++++++++++++++++++++++++
        // カメラの移動
        // ++++++++++++++++++++++++++++++++++++++

        if (Input.GetKey("w"))
        {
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

        float camy = Camera.main.transform.position.y;
        transform.Translate(move_X, move_Y, 0, Camera.main.transform);
        CameraTarget.transform.Translate(move_X, move_Y, 0, Camera.main.transform);
        transform.position = new Vector3(transform.position.x, camy, transform.position.z);
        // The target's height comes only from the ground raycast, never from panning.
        CameraTarget.transform.position = new Vector3(CameraTarget.transform.position.x, height + 0.0f, CameraTarget.transform.position.z);

        // 向きの計算
        if (Input.GetMouseButton(0))
        {
            float addX = radian.x + Input.GetAxis("Mouse X") * Time.deltaTime * -1.0f;
            float addY = radian.y + Input.GetAxis("Mouse Y") * Time.deltaTime * -1.0f;
            // The vertical angle stays between 0, which is level, and 0.45, while the horizontal
            // angle is unbounded.
            addY = Mathf.Clamp(addY, 0.0f, 0.45f);
            radian = new Vector3(addX, addY, 0);

            rotation();

        }
        transform.position = (radius * pos) + CameraTarget.transform.position;
        // カメラターゲットの方向を向かせる
        transform.LookAt(CameraTarget.transform.position);
        if (shakeVal > 0.0f)
        {
            Shake();
        }



    }
    // 回転の計算
    void rotation()
    {
        // Angles are multiplied by 3.14, so 1 is about half a turn. C# % keeps the sign of the
        // dividend, so the initial -100.5 gives fracX -0.5; Lerp clamps its t, so any negative
        // fraction uses the full (1 - 2y) factor for x.
        float fracX = radian.x % 1.0f;

        float ox = Mathf.Cos(radian.x * 3.14f) * Mathf.Lerp((1.0f - (2.0f * radian.y)), 1.0f, 2.0f * fracX);
        // At y = 0.25, oy is sin(0.785) ≈ 0.71 and the horizontal factor is 0.5, so pos is not of
        // unit length.
        float oy = Mathf.Sin(radian.y * 3.14f);
        float oz = Mathf.Sin(radian.x * 3.14f) * (1.0f - (2.0f * radian.y));
        pos = new Vector3(ox, oy, oz);
    }
    void rayHeight() {
        RaycastHit hit;

        Vector3 target_height = CameraTarget.transform.position + new Vector3(0.0f, 50.0f, 0.0f);


        // The ray starts 50 units above the target and reaches 50 below it; with no hit, height
        // keeps its last value, and a hit moves it 10% of the way per frame.
        if (Physics.Raycast(target_height, -Vector3.up, out hit, 100.0f))
        {
            height = Mathf.Lerp(height, hit.point.y,0.1f);
        }
    }


    void Shake() {

        float val_x = Random.Range(0, shakeVal);
        float val_y = Random.Range(0, shakeVal);
        float val_z = Random.Range(0, shakeVal);
        // Applied after LookAt, so the camera shifts without re-aiming; all three axes use the
        // full shakeVal here.
        transform.position = transform.position + new Vector3(val_x, val_y, val_z);
        this.shakeVal -= 0.1f;
    }

}
