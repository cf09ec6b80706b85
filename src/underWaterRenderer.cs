/*
 * After the camera renders, copies the screen into a new texture once and sets it as display's
 * main texture.
 */
using UnityEngine;

[System.Serializable]
public class underWaterRenderer : MonoBehaviour {
	
	public bool grab = true;
	public Renderer display;
	
	void OnPostRender () {
		if(grab){
			Texture2D t = new Texture2D(Screen.width, Screen.height);
			t.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
			t.Apply();
			display.sharedMaterial.mainTexture = t;
			grab = false;
		}
	}
}
