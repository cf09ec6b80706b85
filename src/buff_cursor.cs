/*
 * Hides the system cursor and draws customCursor centred on the mouse during every GUI pass.
 */
using UnityEngine;

[System.Serializable]
public class Buff_cursor : MonoBehaviour {

	public Texture2D customCursor;
	public int w = 64;
	public int h = 64;
	public Vector2 mouse;
	public CursorMode cursorMode = CursorMode.ForceSoftware;
	
	void Start () {
		Screen.showCursor = false;
	}
	
	void Update () {
		// The y value is flipped because Input.mousePosition counts up from the bottom while GUI
		// rects count down from the top.
		mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
	}
	
	void OnGUI () {
		Cursor.SetCursor(customCursor,Vector2.zero,cursorMode);
		GUI.DrawTexture(new Rect(mouse.x - w / 2, mouse.y - h / 2, w, h), customCursor);
	}
}
