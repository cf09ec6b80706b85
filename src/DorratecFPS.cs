/*
 * Sets a target frame rate of 60 and shows, in the screen's top-right corner, the number of frames
 * counted in each window of at least one second.
 */
using UnityEngine;

public class DorratecFPS : MonoBehaviour {
	private int count = 0;
	private float t = 0;
	private string info = string.Empty;
	void Awake ()
	{
		Application.targetFrameRate = 60;
	}

	void Update()
	{
		t += Time.deltaTime;
		++count;
		if (t >= 1)
		{
			info = "FPS : " + count;
			t = 0;
			count = 0;
		}
	}
	void OnGUI()
	{
		GUI.Label(new Rect(Screen.width-70, 0, 70, 20), info);
	}
}
