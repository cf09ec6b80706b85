/*
 * Draws a software mouse cursor. It hides the system cursor, keeps a child Image following the
 * mouse, and swaps that Image's sprite among preloaded cursor graphics chosen by ECursorType.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dorratec
{
    // カーソル管理クラス
    public class CursorMgr : MonoBehaviour
    {
        private static CursorMgr m_Instance;
        /// <summary>
        /// Looks in the scene first; only the Resources fallback calls DontDestroyOnLoad, and a
        /// copy found in the scene is left as it is.
        /// </summary>
        public static CursorMgr Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = FindObjectOfType<CursorMgr>();

                    // それでも見つからないなら生成
                    if (m_Instance == null)
                    {
                        GameObject obj = Instantiate(Resources.Load("Dorratec/UI/CursorMgr")) as GameObject;
                        DontDestroyOnLoad(obj);
                        m_Instance = obj.GetComponent<CursorMgr>();
                    }
                }

                return m_Instance;
            }
        }

        /// <summary>
        /// SetCursor uses the numeric value as an index into m_Sprites, so these members must stay
        /// in the same order as the sprites loaded in Awake.
        /// </summary>
        public enum ECursorType { 
            NORMAL,
            WHITE,
            BLACK,
            GREEN,
            RED,
            HAND,
            GRAB,
        };

        private ECursorType m_CursorType;
        private Image m_Image;
        private List<Sprite> m_Sprites = new List<Sprite>();

        // Use this for initialization
        void Awake()
        {
            Screen.showCursor = false;

            // カーソルスプライトを登録
            m_Sprites.Add(Resources.Load<Sprite>("Buff_ins/UI/cursor_common"));
            m_Sprites.Add(Resources.Load<Sprite>("Buff_ins/UI/cursor_white"));
            m_Sprites.Add(Resources.Load<Sprite>("Buff_ins/UI/cursor_black"));
            m_Sprites.Add(Resources.Load<Sprite>("Buff_ins/UI/cursor_green"));
            m_Sprites.Add(Resources.Load<Sprite>("Buff_ins/UI/cursor_red"));
            m_Sprites.Add(Resources.Load<Sprite>("Buff_ins/UI/cursor_hand"));
            m_Sprites.Add(Resources.Load<Sprite>("Buff_ins/UI/cursor_hand_grab"));

            // Image取得
            m_Image = Utils.FindChild(transform, "Image").GetComponent<Image>();
        }

        void Start()
        {
        }

        public void SetCursor(ECursorType type)
        {
            // m_CursorType starts as NORMAL, so an early SetCursor(NORMAL) returns here and the
            // Image keeps whatever sprite it already had.
            if (m_CursorType == type)
            {
                return;
            }
            m_CursorType = type;
            m_Image.sprite = m_Sprites[(int)type];
        }

        public void FixedUpdate() {
            // FixedUpdate runs at the physics step rate rather than once per rendered frame, so
            // the Image can move zero or several times in one frame.
            m_Image.transform.position = Input.mousePosition;
        }
    }
}
