/*
 * Chat bar drawn with immediate-mode GUI at the bottom of the screen, with the ChatLog entries
 * listed above it. Return or the send button focuses the field if it is unfocused and clears focus
 * if the text is empty. Otherwise, when connected, it sends the player name and text to all peers
 * over RPC, then empties the field.
 */
using UnityEngine;

namespace Dorratec{
public class Chat : MonoBehaviour {
  private string text = string.Empty;
  public GUISkin skin;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}
  void OnGUI(){
    GUI.skin = skin;
    int h = Screen.height;

    // Read before the TextField call handles the current event.
    bool enter = ( Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return );
    GUI.SetNextControlName("CHAT");
    text = GUI.TextField( new Rect( 10, h-20, 450, 20 ), text, 50 );

    var list = Singleton<ChatLog>.Instance.GetLog();
    for( int i = 0; i < list.Count; i++ ){
      GUI.color = Color.black;
      // Each line is drawn twice, first a black copy one pixel lower as a shadow and then the
      // coloured text; entry i sits 16 px above entry i-1.
      GUI.Label( new Rect( 20, h-45-16*i+1, 800, h-20-16*(i+1)+1 ), list[i].str );
      GUI.color = list[i].color;
      GUI.Label( new Rect( 20, h-45-16*i, 800, h-20-16*(i+1) ), list[i].str );
    }

    GUI.color = Color.white;

    if( GUI.Button( new Rect( 460, h-20, 50, 20 ), "送信" ) ) enter = true;

    if( enter ){
      if( GUI.GetNameOfFocusedControl() == "CHAT" ){
        if( text == string.Empty ){
          GUI.FocusControl("");
        }else{
          int type = 1;
          if( Network.peerType != NetworkPeerType.Disconnected ){
            Singleton<NetworkMgr>.Instance.networkView.RPC("RecvChat", RPCMode.All, GameSettings.strPlayerName + " : " + text, type );
          }
          // The field is emptied even when not connected, so offline text is discarded.
          text = string.Empty;
        }
      }else{
        GUI.FocusControl("CHAT");
      }
    }

  }
}
}
