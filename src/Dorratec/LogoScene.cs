using UnityEngine;

namespace Dorratec
{
	public class LogoScene : MonoBehaviour
	{
		private float m_fTime = 0;

		// Use this for initialization
		void Start ()
		{
		}
	
		// Update is called once per frame
		void Update ()
		{
			// Requests no scene change while a load is in progress.
			if( Singleton<SceneMgr>.Instance.IsLoading() )
				return;

			// 何かキーを押すか3秒経過でタイトルへ
			if( Input.anyKey || 3.0f <= m_fTime )
				Singleton<SceneMgr>.Instance.ChangeScene( "Title" , string.Empty );
		}


		/// <summary>
		/// Runs after Update, so Update checks time accumulated through the previous frame.
		/// </summary>
		void LateUpdate()
		{
			// 時間を更新
			m_fTime += Utils.GetDeltaTime();
		}
	}

} // namespace Dorratec
