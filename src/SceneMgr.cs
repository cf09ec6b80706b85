/*
 * Runs scene changes as a state machine. ChangeScene arms START, which becomes FADEIN the next
 * frame, and FADEIN raises a full-screen black overlay over 0.2 s. LOAD pauses group-0 network
 * traffic and loads the scene plus an optional additive stage. FADEOUT resumes traffic and fades
 * the overlay out before returning to WAIT. m_fTime is zeroed in Update whenever the state changed
 * since the previous Update and advanced in LateUpdate, so each state measures its own elapsed
 * time.
 */
using UnityEngine;
using Dorratec;

// シーンを管理する。
// シーン遷移時にはフェードインとアウトも併せて行う。
public class SceneMgr : Singleton<SceneMgr>
{
    private enum enumState {
        WAIT,
        START,
        FADEIN,
        LOAD,
        FADEOUT,
    }

    Texture2D m_texCapture;
    Texture2D m_texBlack;

    AsyncOperation m_NextSceneAO;

    string m_NextSceneName = string.Empty;
    string m_PreSceneName = string.Empty;
    string m_StageName = string.Empty;

    float m_fFadeAlpha = 0;
    float m_fTime = 0;
    bool m_bLoading = false;

    enumState m_eState = enumState.WAIT;
    enumState m_ePreState = enumState.WAIT;

    public void Awake()
    {
        if (this != Instance)
        {
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(gameObject);

        // The overlay is drawn with a black GUI tint, so the rectangle is black at m_fFadeAlpha
        // whatever colour the texture's pixels hold.
        m_texBlack = new Texture2D(256, 256, TextureFormat.RGB24, false);
        m_texBlack.SetPixel(0, 0, Color.white);
        m_texBlack.Apply();
    }

    void Start()
    {
    }

    void Update()
    {
        if (m_ePreState != m_eState)
        {
            m_fTime = 0;
        }
        m_ePreState = m_eState;
        float fadeTime = 0.2f;

        switch (m_eState)
        {
            case enumState.WAIT:
                break;
            case enumState.START:
                m_eState = enumState.FADEIN;
                break;
            case enumState.FADEIN:
                // Mathf.Lerp clamps its factor, so alpha climbs from 0 to 1; at 0.1 s it is 0.5,
                // and once m_fTime reaches 0.2 the next frame loads.
                m_fFadeAlpha = Mathf.Lerp(0, 1.0f, m_fTime / fadeTime);
                if (m_fTime >= fadeTime)
                {
                    m_eState = enumState.LOAD;
                }
                break;
            case enumState.LOAD:
                // ネットワーク互換ない場所で使わないと意味ない
                Network.SetSendingEnabled(0, false);
                Network.isMessageQueueRunning = false;
                // Buffered group-0 RPCs are removed so they are not replayed into the newly loaded
                // scene; NetworkMgr's view uses group 1 and is not affected.
                Network.RemoveRPCsInGroup(0);

                Application.LoadLevel(m_NextSceneName);
                if (m_StageName != string.Empty)
                {
                    Application.LoadLevelAdditive(m_StageName);
                }
                m_eState = enumState.FADEOUT;
                break;
            case enumState.FADEOUT:
                // The level loads at the end of the LOAD frame, so messages resume from here.
                // ネットワーク互換ない場所で使わないと意味ない
                Network.isMessageQueueRunning = true;
                Network.SetSendingEnabled(0, true);
                // IsLoading stays true from ChangeScene until this first FADEOUT frame, so
                // OptionWindow ignores input through the whole fade-in and load.
                m_bLoading = false;
                m_fFadeAlpha = Mathf.Lerp(1.0f, 0, m_fTime / fadeTime);
                if (m_fTime >= fadeTime)
                {
                    m_eState = enumState.WAIT;
                }
                break;
        }
    }

    void LateUpdate()
    {
        m_fTime += Time.deltaTime;
    }

    public void ChangeScene(string name, string option = "")
    {
        // Asking again for the current target scene and stage does nothing.
        if (name == m_NextSceneName && option == m_StageName)
        {
            return;
        }

        Debug.Log("ChangeScene " + name);

        // シーン遷移時にカーソルは消す
        Dorratec.CursorMgr.Instance.SetCursor(Dorratec.CursorMgr.ECursorType.NORMAL);

        m_eState = enumState.START;
        m_bLoading = true;

        // ゲームシーンならトレーニング用のステージシーンを追加で読み込む
        if (name == "Game")
        {
            // トレーニングでHPやパレットを変更して再ロードするとき用
            m_StageName = option;
        }
        else
        {
            m_StageName = string.Empty;
        }

        // m_PreSceneName is the previously requested scene, so BackScene toggles between the last
        // two: after Title then Menu, going back loads Title and sets the previous scene to Menu.
        m_PreSceneName = m_NextSceneName;
        m_NextSceneName = name;
    }

    // バックボタンで戻る
    public void BackScene()
    {
        if (m_PreSceneName != string.Empty)
        {
            ChangeScene(m_PreSceneName);
        }
    }

    public bool IsLoading()
    {
        return m_bLoading;
    }

    // ゲームシーンのトレーニング用のステージ名取得
    public string GetStageName()
    {
        return m_StageName;
    }

    // バックボタン用に1つ前のシーン名を取得
    public string GetPreSceneName() {
        return m_PreSceneName;
    }

    // フェードインフェードアウト用に四角を描く
    public void OnGUI()
    {
        if (m_eState == enumState.WAIT)
        {
            return;
        }

        GUI.depth = 0;

        int w = Screen.width;
        int h = Screen.height;

        GUI.color = new Color( 0, 0, 0, m_fFadeAlpha);
        GUI.DrawTexture(new Rect(0, 0, w, h), m_texBlack);
    }
}
