/*
 * Lets screens ask, by polling, whether a uGUI Button was pressed this frame, and can spawn a
 * sound prefab when it was. The first Clicked call for a button registers it: Add attaches an
 * onClick listener that sets that button's clicked flag. Clicked reads the flag, and LateUpdate
 * clears every flag and drops entries whose Button is gone. A press is visible only between the
 * listener firing and the next LateUpdate, so callers poll every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dorratec
{
    // ボタン管理クラス
    // クリックで弾く、クリック音を入れるとか
    public class ButtonMgr : MonoBehaviour
    {
        private static ButtonMgr m_Instance;
        /// <summary>
        /// Returns the cached manager, or else one found in the scene, or else a fresh copy of the
        /// Dorratec/ButtonMgr prefab from Resources; that copy is not marked to survive scene
        /// loads.
        /// </summary>
        public static ButtonMgr Instance
        {
            get {
                if (m_Instance == null)
                {
                    m_Instance = FindObjectOfType<ButtonMgr>();
                    if (m_Instance == null)
                    {
                        GameObject obj = Instantiate(Resources.Load("Dorratec/ButtonMgr")) as GameObject;
                        m_Instance = obj.GetComponent<ButtonMgr>();
                    }
                }
                return m_Instance;
            }
        }

        // ボタンクラス
        public class Element
        {
            public Button btn;
            public bool clicked;
            public Element(Button btn)
            {
                this.btn = btn;
            }
        }

        private List<Element> m_Buttons = new List<Element>();

        void LateUpdate()
        {
            // キーの削除
            for (int i = m_Buttons.Count - 1; i >= 0; --i)
            {
                // Unity's overloaded equality makes a destroyed Button compare equal to null, so
                // entries for buttons that went away with their scene are dropped here.
                if (null == m_Buttons[i].btn)
                {
                    m_Buttons.RemoveAt(i);
                }
            }

            // クリックフラグをリセット
            m_Buttons.ForEach(obj => { obj.clicked = false; });
        }

        /// <summary>
        /// The first call for a given button only registers it and returns false; an empty soundKey
        /// suppresses the SE_ prefab spawn.
        /// </summary>
        public bool Clicked(Button btn, string soundKey = "Next")
        {
            Element e = m_Buttons.Find(obj => { return (btn == obj.btn); });
            if (e != null)
            {
                if (e.clicked)
                {
                    if (soundKey != string.Empty)
                    {
                        Instantiate(Resources.Load("Dorratec/Sound/SE_" + soundKey));
                    }
                    return true; // クリック
                }
                return false;
            }
            else {
                Add(btn);
                return false; // 未チェック
            }
        }

        // マウスオーバー判定
        public bool IsMouseOver(Button btn) {
            // Treats the transform position as the centre and compares it with screen-pixel mouse
            // coordinates; with position (400,300) and size (160,30) the hit area is x 320..480
            // and y 285..315.
            Vector2 pos = btn.transform.position;
            Vector2 size = btn.gameObject.GetComponent<RectTransform>().sizeDelta;
            float left = pos.x - size.x * 0.5f;
            float right = pos.x + size.x * 0.5f;
            float top = pos.y - size.y * 0.5f;
            float bottom = pos.y + size.y * 0.5f;
            float mouseX = Input.mousePosition.x;
            float mouseY = Input.mousePosition.y;
            return left <= mouseX && mouseX <= right && top <= mouseY && mouseY <= bottom;
        }

        private void Add(Button btn)
        {
            if (null == btn)
            {
                return;
            }

            Element e = m_Buttons.Find(obj => { return (btn == obj.btn); });
            if (e != null)
            {
                return;
            }

            // The lambda captures this btn, so ClickEvent looks up the entry for the exact button
            // that raised the event.
            btn.onClick.AddListener(() => { ClickEvent(btn); });

            m_Buttons.Add(new Element(btn));
        }

        private void ClickEvent(Button btn)
        {
            Element e = m_Buttons.Find(obj => { return (btn == obj.btn); });
            if (e != null)
            {
                e.clicked = true;
            }
        }
    }
}
