/*
 * Runs the options screen, a persistent canvas whose first child is driven by a Window component.
 * Open copies the current GameSettings into the controls and shows the window. While it is open
 * and no scene is loading, Update writes the controls back into GameSettings every frame and
 * applies the volumes at once. Only the OK button closes the window and calls GameSettings.Save.
 * Start builds one icon per GameSettings.m_UnitData entry, and changing the icon is refused while
 * a network match is connected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Dorratec
{
    // オプション画面クラス
    public class OptionWindow : MonoBehaviour
    {
        private static OptionWindow m_Instance;

        /// <summary>
        /// Returns the cached window, or else one in the scene, or else a copy of the Canvas_Option
        /// prefab; Awake on that copy marks it to survive scene loads.
        /// </summary>
        public static OptionWindow Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = FindObjectOfType<OptionWindow>();

                    // それでも見つからないなら生成
                    if (m_Instance == null)
                    {
                        GameObject obj = Instantiate(Resources.Load("Dorratec/UI/Canvas_Option")) as GameObject;
                        m_Instance = obj.GetComponent<OptionWindow>();
                    }
                }
                return m_Instance;
            }
        }

        private Window m_Window;

        private Button m_btnOK;
        private Scrollbar m_Scrollbar;
        private List<Icon> m_listIcons = new List<Icon>();

        private Slider m_SliderBGM;
        private Slider m_SliderSE;
        private InputField m_fieldPlayerName;
        private Toggle m_toggleCameraShake;
        private Toggle m_toggleAA;
        private Toggle m_toggleVignetting;
        private RawImage m_rawImageMainIcon;

        // Use this for initialization
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
            // The Window component is added at runtime to the first child, so that child is the
            // part that opens and closes.
            m_Window = (transform.GetChild(0)).gameObject.AddComponent<Window>();

            // Open may come before Start, in the frame that Instance makes the window, so the
            // controls are found here.
            m_btnOK = Utils.FindChild(transform, "button_ok").GetComponent<Button>();
            m_Scrollbar = Utils.FindChild(transform, "_Scrollbar").GetComponent<Scrollbar>();
            m_SliderBGM = Utils.FindChild(transform, "Slider_BGMVolume").GetComponent<Slider>();
            m_SliderSE = Utils.FindChild(transform, "Slider_SEVolume").GetComponent<Slider>();
            m_fieldPlayerName = Utils.FindChild(transform, "NameField").GetComponent<InputField>();
            m_toggleCameraShake = Utils.FindChild(transform, "Checkbox_cameraShake").GetComponent<Toggle>();
            m_toggleAA = Utils.FindChild(transform, "Checkbox_antialiasing").GetComponent<Toggle>();
            m_toggleVignetting = Utils.FindChild(transform, "Checkbox_vignetting").GetComponent<Toggle>();
            m_rawImageMainIcon = Utils.FindChild(transform, "icon_Player").GetComponent<RawImage>();
        }

        // Use this for initialization
        void Start()
        {
            Transform iconParent = Utils.FindChild(transform, "icons");

            // デフォルトアイコン非表示
            Utils.FindChild(transform, "button_default").gameObject.SetActive(false);

            // アイコン生成
            for (int i = 0; i < GameSettings.m_UnitData.Count; ++i)
            {
                // Icons sit 35 units apart starting at x 85, so the third icon (i = 2) is at 155;
                // SetParent with worldPositionStays false keeps that position relative to the
                // icons parent.
                Vector3 pos = new Vector3(85 + i * 35, 0, 0);
                GameObject obj = Instantiate(Resources.Load("Buff_ins/UI/p_UI_Icon"), pos, Quaternion.identity) as GameObject;
                obj.transform.SetParent(iconParent, false);
                Icon icon = obj.AddComponent<Icon>();
                icon.Init(GameSettings.m_UnitData[i].key);
                m_listIcons.Add(icon);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (SceneMgr.Instance.IsLoading() || m_Window.IsClosed())
            {
                return;
            }

            // アイコン選択
            for (int i = 0; i < GameSettings.m_UnitData.Count; ++i)
            {
                // Indexes m_listIcons by the unit-data index, relying on Start having built
                // exactly one icon per m_UnitData entry in the same order.
                Icon icon = m_listIcons[i];
                if (icon.IsClicked())
                {
                    if (NetworkMgr.Instance.IsConnected()) {
                        DorratecUI.Instance.MessageBox("対戦中はアイコンの変更は出来ません。", false);
                    }
                    else {
                        GameSettings.strIcon = GameSettings.m_UnitData[i].key;
                    }
                }

                // 選択中のアイコン
                if (GameSettings.strIcon == GameSettings.m_UnitData[i].key)
                {
                    // The main icon texture is refreshed every open frame from the unit key that
                    // matches strIcon; if none matches, the texture is left unchanged.
                    m_rawImageMainIcon.texture = GameSettings.m_UnitData[i].GetIconTexture();
                }
            }

            // ゲーム設定
            GameSettings.strPlayerName = m_fieldPlayerName.text;
            // Slider values are clamped to 0..1 before they are stored and sent to the audio, so a
            // slider with a wider range cannot store out-of-range volumes.
            GameSettings.fBGMVolume = Mathf.Clamp(m_SliderBGM.value, 0, 1);
            GameSettings.fSEVolume = Mathf.Clamp(m_SliderSE.value, 0, 1);
            Common.SetBGMVolume(GameSettings.fBGMVolume);
            Common.SetSEVolume(GameSettings.fSEVolume);
            GameSettings.bCameraShakeEnable = m_toggleCameraShake.isOn == true ? true : false;
            GameSettings.bAAEnable = m_toggleAA.isOn == true ? true : false;
            GameSettings.bVignettingEnable = m_toggleVignetting.isOn == true ? true : false;

            // The first Clicked call registers the OK button with ButtonMgr and returns false, so
            // the button responds from the following frame on.
            if (ButtonMgr.Instance.Clicked(m_btnOK))
            {
                m_Window.Close();

                // 次に開いたときスクロールバー一番上
                m_Scrollbar.value = 1.0f;

                GameSettings.Save();
            }
        }

        public void Open() {

            // The controls are filled before m_Window.Open, so the next Update, which copies the
            // controls into GameSettings, reads back the current settings rather than what the
            // controls held last time.
            m_Scrollbar.value = 1.0f;

            // 現在のゲーム設定を反映
            m_fieldPlayerName.text = GameSettings.strPlayerName;
            m_SliderBGM.value = GameSettings.fBGMVolume;
            m_SliderSE.value = GameSettings.fSEVolume;
            m_toggleCameraShake.isOn = GameSettings.bCameraShakeEnable;
            m_toggleAA.isOn = GameSettings.bAAEnable;
            m_toggleVignetting.isOn = GameSettings.bVignettingEnable;

            m_Window.Open();
        }

        public bool IsClosed() {
            return m_Window.IsClosed();
        }
    }
}
