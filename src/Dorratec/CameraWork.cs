/*
 * Drives the main camera as an orthographic view whose position, look point and size ease toward
 * target values every frame, with an optional random shake on top. The SetX methods snap both the
 * current and the target value, while the SetXTo methods move only the target so that the camera
 * glides there. Translate carries current and target values along together. Other code raises the
 * public shakeVal; Update lowers it by 0.1 per frame and clears it when camera shake is turned off
 * in the settings.
 */
using UnityEngine;

namespace Dorratec {
    //==================================================
    // カメラ
    //  動ける量を制限したり振動させたり
    //==================================================
    public class CameraWork : MonoBehaviour {
        
        private float m_fShakeTime = 0.0f;	//振幅
		public float shakeVal;	//振動の量
        private Vector3 pos = new Vector3(0, 0, 0);	//カメラ位置
        private Vector3 posTo = new Vector3(0, 0, 0);
        private Vector3 look = new Vector3(0, 0, 0);	//カメラ向き
        private Vector3 lookTo = new Vector3(0, 0, 0);
        private float size = 1.0f;
        private float sizeTo = 1.0f;
        private bool m_bShakeEnable = true;	//シェイクが使えるかどうかのフラグ

        void Awake()
        {
            // Changes Camera.main, which need not be the camera on this object.
            Camera.main.orthographic = true;
            Camera.main.nearClipPlane = 0.01f;
            Camera.main.farClipPlane = 50.0f;
        }

        void Start()
        {
        }
        void Update()
        {
            // At 60 frames per second the factor is about 0.17, so each frame closes about a sixth
            // of the gap; with a frame longer than 0.1 second the factor reaches 1 and the value
            // snaps to its target.
            pos = Vector3.Lerp(pos, posTo, 10 * Time.deltaTime);
            look = Vector3.Lerp(look, lookTo, 10 * Time.deltaTime);
            size = Mathf.Lerp(size, sizeTo, 10 * Time.deltaTime);


            Vector3 val = new Vector3();

            if (!GameSettings.bCameraShakeEnable)
            {
                shakeVal = 0.0f;
            }
            if (shakeVal > 0.0f)
            {
                val.x = Random.Range(0, shakeVal);
                val.y = Random.Range(0, shakeVal * 0.5f);
                val.z = Random.Range(0, shakeVal);
                // A shakeVal of 0.5 shakes for about five frames, so the length of the shake
                // depends on frame rate.
                shakeVal -= 0.1f;
            }

            //カメラを回転
            Camera.main.transform.position = pos + val;
            // The same offset is added to the look point, so the view shifts without turning.
            Camera.main.transform.LookAt(look + val);
            Camera.main.orthographicSize = size;


        }
        /// <summary>
        /// カメラ平面方向の移動です
        /// </summary>
        public void Translate(Vector3 v)
        {
            v.z = 0;
            Vector3 p = Camera.main.transform.position;

            Camera.main.transform.Translate(
                v,
                Camera.main.transform);

            // The world-space movement is added to both position and look, and the targets are
            // reset to match, which stops any easing in progress.
            p = Camera.main.transform.position - p;
            pos += p;
            posTo = pos;
            look += p;
            lookTo = look;
        }
        //==================================================
        // カメラを振動させる
        //==================================================
        public void Shake(float time)
        {
            if (!m_bShakeEnable)
            {
                return;
            }

            if (m_fShakeTime < time)
            {
                m_fShakeTime = time;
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

        public void SetSize(float f)
        {
            size = sizeTo = f;
        }

        public void SetSizeTo(float f)
        {
            sizeTo = f;
        }
        public Vector3 GetLook()
        {
            return look;
        }
        //==================================================
        // シェイク機能が使えるかどうか
        //==================================================
        public void SetShakeEnable(bool flag)
        {
            m_bShakeEnable = flag;
        }

        public bool GetShakeEnable()
        {
            return m_bShakeEnable;
        }
    }
}
