/*
 * Battle action menu on a UI canvas that creates three panels (moving, acting, command) as its
 * children and shows at most one of them at a time through SetShowMode. Spell buttons are added
 * beside the command panel, which grows taller for each one. New buttons and panels are only
 * placed by SetPosition, and how it clamps depends on the current mode and the button count, so
 * the caller sets the mode and adds buttons before positioning. Click and hover queries go through
 * ButtonMgr and return a button index or -1. Clear destroys the buttons and collapses the command
 * panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Dorratec{
public class Canvas_ActMenu : MonoBehaviour {

  List<GameObject> m_List = new List<GameObject>();
  private GameObject m_Move;
  private GameObject m_Action;
  private GameObject m_Command;
  /// <summary>
  /// Spell button prefab, loaded once in Awake and instantiated on each AddButton call.
  /// </summary>
  private Object m_ButtonPrefab;
  /// <summary>
  /// Visible panel: 0 move, 1 command, 2 action; any other value hides all three.
  /// </summary>
  private int m_ShowMode;
  /// <summary>
  /// Last step count written to the leftCount text, so SetMoveStep only touches the Text when the
  /// value changes.
  /// </summary>
  private int m_nStep;
  private Vector2 m_vPos = Vector2.zero;

  /// <summary>
  /// Vertical pixel spacing between spell buttons; it also sets the command panel height and the
  /// mode-1 clamp.
  /// </summary>
  private float m_fButtonInterval = 35;

  // Use this for initialization
  void Awake () {

    m_Move = (GameObject)Instantiate( Resources.Load( "Buff_ins/UI/p_UI_battle_moving" ) );
    m_Action = (GameObject)Instantiate( Resources.Load( "Buff_ins/UI/p_UI_battle_acting" ) );
    m_Command = (GameObject)Instantiate( Resources.Load( "Buff_ins/UI/p_UI_battle_Command" ) );
    m_Move.transform.SetParent( transform );
    m_Action.transform.SetParent( transform );
    m_Command.transform.SetParent( transform );

    m_ButtonPrefab = Resources.Load( "Buff_ins/UI/p_UI_battle_SpellButton" );
    // m_ShowMode starts at 0, so -1 gets past the early return in SetShowMode and hides all three
    // new panels.
    SetShowMode( -1 );
	}

  void Start(){
  }

	// Update is called once per frame
	void Update () {

	}

  void LateUpdate(){

  }

  public void AddButton( string str, bool red ){
    GameObject go = (GameObject)Instantiate( m_ButtonPrefab );
    m_List.Add( go );
    go.transform.SetParent( transform );
    Vector2 size = m_Command.GetComponent<RectTransform>().sizeDelta;
    // Panel height is the button count times the interval plus 55, e.g. three buttons give 3 * 35
    // + 55 = 160.
    size.y = m_List.Count * m_fButtonInterval + 55;
    m_Command.GetComponent<RectTransform>().sizeDelta = size;

    // The prefab needs a child named spellName with a Text; the new button keeps its spawn
    // position until the next SetPosition.
    Text t = go.transform.FindChild( "spellName" ).GetComponent<Text>();
    t.text = str;
    if( red ) t.color = Color.red;
  }
  public void SetPosition( Vector2 pos ){
    float x0 = 0, x1 = 0;
    float y0 = 0, y1 = 0;

    // Bounds keep the visible panel on screen; for any other mode all bounds stay 0 and the
    // position clamps to the origin.
    switch( m_ShowMode ){
    case 0:
      Vector2 size = m_Move.GetComponent<RectTransform>().sizeDelta;
      x0 = size.x * 0.5f;
      x1 = Screen.width - size.x * 0.5f;
      y0 = size.y * 0.5f;
      y1 = Screen.height - size.y * 0.5f;
      break;
    case 1:
      // Command mode uses fixed margins instead of the panel size; y must leave room for the
      // button column, e.g. 4 buttons need y >= 4 * 35 + 100 = 240.
      x0 = 0;
      x1 = Screen.width - 160;
      y0 = m_List.Count * m_fButtonInterval + 100;
      y1 = Screen.height;
      break;
    case 2:
      Vector2 actionSize =  m_Action.GetComponent<RectTransform>().sizeDelta;
      x0 = actionSize.x * 0.5f;
      x1 = Screen.width - actionSize.x * 0.5f;
      y0 = actionSize.y * 0.5f;
      y1 = Screen.height - actionSize.y * 0.5f;
      break;
    }

    m_vPos.x = Mathf.Clamp( pos.x, x0, x1 );
    m_vPos.y = Mathf.Clamp( pos.y, y0, y1 );

    // All three panels share one anchor, so a later mode switch shows the new panel in the same
    // place.
    m_Move.transform.position = m_vPos;
    m_Command.transform.position = m_vPos;
    m_Action.transform.position = m_vPos;

    for( int i = 0; i < m_List.Count; i++ ){
      GameObject obj = m_List[i];
      Vector3 v = m_Command.transform.position;
      // Buttons stack downward from the anchor offset by (72, -64), one interval per index, e.g.
      // button 2 sits 64 + 70 = 134 below the anchor.
      v.x += 72; v.y += i * -m_fButtonInterval - 64;
      obj.transform.position = v;
    }
  }

  public void Clear(){
    for( int i = m_List.Count - 1; i >= 0; i-- ){
      Destroy( m_List[i] );
    }
    m_List.Clear();
    // Height goes to 0 rather than the 55 base that AddButton uses, so the panel stays collapsed
    // until the next button is added.
    m_Command.GetComponent<RectTransform>().sizeDelta = new Vector2( m_Command.GetComponent<RectTransform>().sizeDelta.x, 0 );
  }
  /// <summary>
  /// Returns the index of the first spell button that ButtonMgr reports clicked, in AddButton
  /// order, or -1 if none.
  /// </summary>
  public int Clicked(){
    for( int i = 0; i < m_List.Count; i++ ){
      if( ButtonMgr.Instance.Clicked( m_List[i].GetComponent<Button>(), "Next" ) ) return i;
    }
    return -1;
  }
  /// <summary>
  /// Same scan as Clicked, using hover instead of click.
  /// </summary>
  public int MouseOver(){
    for( int i = 0; i < m_List.Count; i++ ){
      if( ButtonMgr.Instance.IsMouseOver( m_List[i].GetComponent<Button>() ) ) return i;
    }
    return -1;
  }
  public void SetShowMode( int mode ){
    // A call with the current mode returns early, so polling it each frame does not re-toggle the
    // panels.
    if( m_ShowMode == mode ) return;
    m_ShowMode = mode;

    m_Move.SetActive( false );
    m_Command.SetActive( false );
    m_Action.SetActive( false );

    switch( mode ){
    case 0:
      m_Move.SetActive( true );
      break;
    case 1:
      m_Command.SetActive( true );
      break;
    case 2:
      m_Action.SetActive( true );
      break;
    }
  }
  /// <summary>
  /// Checks the cancelButton child of all three panels, whichever one is shown, and returns true at
  /// the first click found.
  /// </summary>
  public bool ClickedCancelButton(){
    Button b;
    b = m_Move.transform.FindChild( "cancelButton" ).GetComponent<Button>();
    if( ButtonMgr.Instance.Clicked( b, "Next" ) ) return true;
    b = m_Command.transform.FindChild( "cancelButton" ).GetComponent<Button>();
    if( ButtonMgr.Instance.Clicked( b, "Next" ) ) return true;
    b = m_Action.transform.FindChild( "cancelButton" ).GetComponent<Button>();
    if( ButtonMgr.Instance.Clicked( b, "Next" ) ) return true;
    return false;
  }

  /// <summary>
  /// Same three cancel buttons as ClickedCancelButton, tested for hover.
  /// </summary>
  public bool OverCancelButton(){
    Button b;
    b = m_Move.transform.FindChild( "cancelButton" ).GetComponent<Button>();
    if( ButtonMgr.Instance.IsMouseOver( b ) ) return true;
    b = m_Command.transform.FindChild( "cancelButton" ).GetComponent<Button>();
    if( ButtonMgr.Instance.IsMouseOver( b ) ) return true;
    b = m_Action.transform.FindChild( "cancelButton" ).GetComponent<Button>();
    if( ButtonMgr.Instance.IsMouseOver( b ) ) return true;

    return false;
  }

  public void SetMoveStep( int step ){
    if( m_nStep == step ) return;
    m_nStep = step;
    m_Move.transform.FindChild( "leftCount" ).GetComponent<Text>().text = step.ToString();
   }

}
}
