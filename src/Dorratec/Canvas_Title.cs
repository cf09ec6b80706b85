/*
 * Title screen controller. Start caches the menu, the title bar and the buttons, then moves the
 * menu half a screen left and the title bar a full screen right so that Update eases them in.
 * Start also opens the announce window when Global.strAnnounce is not empty and, after the Game
 * scene, reopens the window for the play mode used. Each frame Update accepts menu clicks only
 * while the option, network, single, credit and score windows are all closed. In that state the
 * menu eases to its home position; otherwise it slides off to the left.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dorratec{
public class Canvas_Title : MonoBehaviour {

  private GameObject m_Menu;
  private GameObject m_TitleBar;
  /// <summary>
  /// Home positions recorded in Start; the Lerp targets in Update are derived from them.
  /// </summary>
  private Vector3 m_vOriginalMenuPosition = Vector3.zero;
  private Vector3 m_vOriginalTitleBarPosition = Vector3.zero;
  /// <summary>
  /// Current menu target: home when no window is open, half a screen to the left otherwise.
  /// </summary>
  private Vector3 m_vMenuMoveTo = Vector3.zero;
  private Canvas_Network m_NetworkWindow;
  private Canvas_Single m_SingleWindow;
  private Canvas_Credit m_CreditWindow;
  private Canvas_Score m_ScoreWindow;
  private Button m_btnOnline;
  private Button m_btnSingle;
  private Button m_btnOption;
  private Button m_btnScore;
  private Button m_btnCredit;
  private Button m_btnExit;
  private Window m_AnnounceWindow;

  void Awake(){

  }

	// Use this for initialization
	void Start () {
    m_Menu = Utils.FindChild( transform, "menu" ).gameObject;
    m_TitleBar = Utils.FindChild( transform, "_titleBar" ).gameObject;
    // Home positions must be read before the off-screen offsets below are added.
    m_vOriginalMenuPosition = m_vMenuMoveTo = m_Menu.transform.position;
    m_vOriginalTitleBarPosition = m_TitleBar.transform.position;
    // Start off screen so the Lerp in Update slides both pieces into view.
    m_Menu.transform.position += new Vector3( -Screen.width/2, 0 );
    m_TitleBar.transform.position += new Vector3( Screen.width, 0 );
    m_btnOnline = Utils.FindChild( transform, "button_online" ).GetComponent<Button>();
    m_btnSingle = Utils.FindChild( transform, "button_single" ).GetComponent<Button>();
    m_btnOption = Utils.FindChild( transform, "button_option" ).GetComponent<Button>();
    m_btnScore = Utils.FindChild( transform, "button_score" ).GetComponent<Button>();
    m_btnCredit = Utils.FindChild( transform, "button_credit" ).GetComponent<Button>();
    m_btnExit = Utils.FindChild( transform, "button_exit" ).GetComponent<Button>();

    // GameObject.Find only returns active objects, so these canvases must be active in the scene
    // when Start runs.
    m_NetworkWindow = GameObject.Find( "Canvas_Network" ).GetComponent<Canvas_Network>();
    m_SingleWindow = GameObject.Find( "Canvas_Single" ).GetComponent<Canvas_Single>();
    m_CreditWindow = GameObject.Find( "Canvas_Credit" ).GetComponent<Canvas_Credit>();
    m_ScoreWindow = GameObject.Find( "Canvas_Score" ).GetComponent<Canvas_Score>();

    //バージョン
    Utils.FindChild( transform, "versionText" ).GetComponent<Text>().text = "v2.00";
    //戻るボタン
    Utils.FindChild( transform, "backButton" ).gameObject.SetActive( false );

    // 告知メッセージ
    Utils.FindChild( transform, "message" ).GetComponent<Text>().text = Global.strAnnounce;
    // The Window component is added at runtime and opened only when there is announce text.
    m_AnnounceWindow = Utils.FindChild( transform, "p_UI_message" ).gameObject.AddComponent<Window>();
    if( Global.strAnnounce != string.Empty ) m_AnnounceWindow.Open();

    // The play mode read here is the one the buttons in Update set before the last game.
    if( Singleton<SceneMgr>.Instance.GetPreSceneName() == "Game" ) {
      if( Global.ePlayMode == enumPlayMode.SINGLE ) {
        m_SingleWindow.Open();
      }
      if( Global.ePlayMode == enumPlayMode.NETWORK ) {
        m_NetworkWindow.Open();
      }
    }
	}

	void Update () {
    // The announce window is not part of this check, so it does not block the menu.
    bool closed = true;
    if( !OptionWindow.Instance.IsClosed() ) closed = false;
    if( !m_NetworkWindow.IsClosed() ) closed = false;
    if( !m_SingleWindow.IsClosed() ) closed = false;
    if( !m_CreditWindow.IsClosed() ) closed = false;
    if( !m_ScoreWindow.IsClosed() ) closed = false;

    if( closed ) {
      if( ButtonMgr.Instance.Clicked( m_btnOnline, "Next" ) ) {
        Global.ePlayMode = enumPlayMode.NETWORK;
        m_NetworkWindow.Open();
      }
      if( ButtonMgr.Instance.Clicked( m_btnSingle, "Next" ) ) {
        // Single play resets to player 0 and normal game mode before its window opens.
        Global.nPlayerNo = 0;
        Global.ePlayMode = enumPlayMode.SINGLE;
        Global.eGameMode = enumGameMode.NORMAL;
        m_SingleWindow.Open();
      }
      if( ButtonMgr.Instance.Clicked( m_btnOption, "Next" ) ) {
        OptionWindow.Instance.Open();
      }
      if( ButtonMgr.Instance.Clicked( m_btnScore, "Next" ) ) {
        m_ScoreWindow.Open();
      }
      if( ButtonMgr.Instance.Clicked( m_btnCredit, "Next" ) ) {
        m_CreditWindow.Open();
      }

        m_vMenuMoveTo = m_vOriginalMenuPosition;
    }else{
        m_vMenuMoveTo = m_vOriginalMenuPosition + new Vector3( -Screen.width/2, 0 );
    }
    // A fixed factor of 0.2 per frame covers 20% of the remaining distance, e.g. 100 px away
    // becomes 80 and then 64.
    m_Menu.transform.position = Vector3.Lerp( m_Menu.transform.position, m_vMenuMoveTo, 0.2f );
    m_TitleBar.transform.position = Vector3.Lerp( m_TitleBar.transform.position, m_vOriginalTitleBarPosition, 0.2f );
	}
  /// <summary>
  /// Unlike the other buttons, exit is checked here whether or not a window is open.
  /// </summary>
  public bool ClickedExit(){
    return ButtonMgr.Instance.Clicked( m_btnExit, "Next" );
   
  }
}

}//namespace
