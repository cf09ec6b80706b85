/*
 * Pulses the material's "_AddColor" on a one-second sine cycle while blinking is on, and sets it
 * to black while blinking is off. Start captures the starting colours, or disables the component
 * when there is no material. Update applies the colour and LateUpdate then advances the timer.
 * SetTime can move the cycle to any point.
 */
using UnityEngine;

namespace Dorratec {
    //*************************
    // ブリンクマテリアル
    //  時間で調べられる簡単なやつ
    //*************************
    public class BlinkMaterial : MonoBehaviour {

        private float m_fTime = 0.0f;			//タイマー
        private Color m_OrgColor = Color.white;	//元々の色
        private Color m_AddColor = Color.white;	//加算する色

        private bool m_Enabled = true;			//真なら光る

        void Start()
        {
            if (renderer && renderer.material)
            {
                m_OrgColor = renderer.material.color;
                m_AddColor = renderer.material.GetColor("_AddColor");
            }
            else
            {
                Debug.LogError("renderer.material not found");
                enabled = false;
            }
        }
        void Update()
        {
            if (m_Enabled)
            {
                // At t = 0.5 the factor is 1, giving full glow, and at t = 1 it is back to 0.
                float f = Mathf.Abs(Mathf.Sin(m_fTime * Mathf.PI));//2Sを１秒。

                // Scales the colour captured in Start rather than the current one, so the fade
                // never compounds.
                renderer.material.SetColor("_AddColor", m_AddColor * f);
            }
            else
            {
                renderer.material.SetColor("_AddColor", Color.black);
            }
        }

        void LateUpdate()
        {
            if (m_Enabled)
            {
                m_fTime += Utils.GetDeltaTime();
            }

        }

        //==================================================
        // 光る状態を設定する
        //==================================================
        public void SetEnable(bool b)
        {
            m_Enabled = b;
        }

        //==================================================
        // 時間を変更する
        //==================================================
        public void SetTime(float t)
        {
            m_fTime = t;
        }
    }
}
