/*
 * Runs the title screen: it starts the title BGM, finds the Canvas_Title component once, and quits
 * the application when its exit button is clicked while no scene is loading.
 */
using UnityEngine;

namespace Dorratec
{
	public class TitleScene : MonoBehaviour
	{
		private Canvas_Title m_Title = null;
		
		// Use this for initialization
		void Start ()
		{
			{
				GameObject Canvas_Title = GameObject.Find("Canvas_Title");
				m_Title = Canvas_Title.GetComponent<Canvas_Title>();
			}
			
			Instantiate(Resources.Load<GameObject>("Dorratec/Sound/BGM_Title"));
		}

		// Update is called once per frame
		void Update ()
		{
			if (Singleton<SceneMgr>.Instance.IsLoading()) return;

			if (m_Title.ClickedExit())
			{
				Application.Quit();
			}
		}
	}
}
