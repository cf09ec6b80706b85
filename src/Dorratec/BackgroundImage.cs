/*
 * Draws the assigned texture stretched over the whole screen through the immediate-mode GUI, in
 * edit mode as well as at runtime, and draws nothing while no texture is set.
 */
using UnityEngine;

namespace Dorratec {
    //*************************
    // 背景
    //*************************
    [ExecuteInEditMode]
    public class BackgroundImage : MonoBehaviour {
        public Texture m_TEX;
        public Vector2 m_SCROLL = Vector2.zero;

	    void Start () {
        }
	    void Update () {
        }
        //==================================================
        // 描画設定
        //  画面スクロールしないｇｕｉ
        //==================================================
        void OnGUI()
        {
            //テクスチャが設定されてたら
            if (m_TEX)
            {
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_TEX);
            }
        }
    }
}
