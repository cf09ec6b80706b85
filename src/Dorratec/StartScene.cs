/*
 * Runs the startup checks before the logo scene: it loads settings, applies and clears any
 * recorded disconnect penalty, and checks the first line of a license file beside the application.
 * It then asks the update site for version and announcement text, with a ten-second limit. Each
 * problem is reported in a message box. Update waits until the version step has finished and every
 * box is closed, then opens the logo scene if the license passed and quits otherwise.
 */
using UnityEngine;
using System.Collections;	// IEnumerator
using System.IO;	// StreamReader,StreamWriter
using System.Text;	// Encoding

namespace Dorratec
{
	public class StartScene : MonoBehaviour
	{
		bool m_bSucceededAuthentication = false;
		bool m_bCheckedVersion = false;

		// A coroutine, so frames go on while the update site is asked.
		IEnumerator Start()
		{
			CursorMgr.Instance.SetCursor( CursorMgr.ECursorType.NORMAL );

			GameSettings.Load();

			// ペナルティ処理
			if( GameSettings.nDisconnectPenalty != 0 )
			{
				// Copied before the setting is reset, so the message can still show the amount.
				int nPenalty = GameSettings.nDisconnectPenalty;
				foreach( GameSettings.UnitData data in GameSettings.m_UnitData )
				{
					// Adds the penalty to every unit's points and clamps the result at zero; e.g.
					// 30 points with a penalty of -50 gives 0.
					data.point = Mathf.Clamp( data.point + GameSettings.nDisconnectPenalty , 0 , int.MaxValue );
				}
				GameSettings.nDisconnectPenalty = 0;
				GameSettings.Save();
				DorratecUI.Instance.MessageBox( "前回の対戦が正しく終了されませんでした。" + System.Environment.NewLine +
		                             "アイコンポイントに" + nPenalty + "のペナルティが科せられます。" , false );
			}

			// ライセンスファイル読み込み
			StreamReader sr = null;
			try
			{
				// A missing or unreadable file is caught below and leaves authentication failed.
				sr = new StreamReader( Utils.GetApplicationPath() + "/License.dat" , Encoding.Default );
				if( sr.ReadLine() == "LICENSE_KEY_PLACEHOLDER" )
				{
					m_bSucceededAuthentication = true;
				}
			}
			catch( System.Exception e )
			{
				Debug.LogWarning( e.GetType().FullName + "の例外が発生しました。" );
			}
			finally
			{
				if( sr != null ) sr.Close();
			}

			if( m_bSucceededAuthentication == false )
			{
				DorratecUI.Instance.MessageBox( "ライセンス認証に失敗しました。" , false );
			}


			// バージョン情報
			bool bSucceeded = false;
			// アクセスするURLを設定して WWW オブジェクトを作成します。
			string site = "http://updates.example/tht/";
			WWW www = new WWW( site + "version.html" );

			// タイムアウト判定
			bool bTimeout = false;
			System.DateTime dtWaitStart = System.DateTime.Now;
			while( true )
			{
				if( www.isDone )
					break;
				// Checked once per frame because the loop yields below; after ten seconds the
				// request is given up as a timeout.
				if( 10 < ( System.DateTime.Now - dtWaitStart ).TotalSeconds )
				{
					bTimeout = true;
					break;
				}
				yield return null;
			}
			if( bTimeout == false && www.error == null ) // タイムアウト処理とエラー処理
			{
				string text = www.text;

				// Version
				string sep = "<separator>";
				int sepL = text.IndexOf( "<separator>" ) + sep.Length;
				// When the opening tag is absent, IndexOf returns -1, so sepL becomes 10, below
				// the tag length of 11; the text then becomes empty and the check counts as
				// failed.
				int sepR = sepL < sep.Length ? -1 : text.IndexOf( "</separator>" , sepL );
				text = sepR < 0 ? string.Empty : text.Substring( sepL , sepR - sepL );	// 区切りが無ければ失敗扱い
				// Inside the tags, the first non-empty line is the version, the second is the
				// download link, and any further lines form the announcement.
				string[] result = text.Split( new char[] { '\r' , '\n' } , System.StringSplitOptions.RemoveEmptyEntries );
				
				if( 2 <= result.Length )
				{
					bSucceeded = true;
					string ver = result[ 0 ];
					string url = result[ 1 ];
					
					Debug.Log( "ver=" + ver );
					Debug.Log( "url=" + url );
					
					if( "2.00" != ver )
					{
						DorratecUI.Instance.MessageBox( "新しいバージョンが公開されています。" + System.Environment.NewLine + "アップデート方法は公式サイトを参照してください。" , false );
						// 公式サイト以外のリンクは開かない
						if( url.StartsWith( site ) )
							Application.OpenURL( url );
					}
				}

				// Announce
				Global.strAnnounce = string.Empty;
				for( int i = 2 ; i < result.Length ; i++ )
				{
					Global.strAnnounce = Global.strAnnounce + result[ i ] + System.Environment.NewLine;
				}
				
				Debug.Log( "announce=" + Global.strAnnounce );
			}
			else
			{
				Debug.LogWarning( "WWW Error: " + www.error );
			}
			www.Dispose();
			
			// タイムアウトやエラー処理
			if( bSucceeded == false )
			{
				DorratecUI.Instance.MessageBox( "バージョン情報の取得に失敗しました。" , false );
			}
			// Set even after a failure, so Update can move on once the message boxes are closed.
			m_bCheckedVersion = true;
		}





		// Update is called once per frame
		void Update()
		{
			// バージョン確認が終わるまで待つ
			if( !m_bCheckedVersion )
				return;

			// タイトルを開く
			if( DorratecUI.Instance.GetNumMessageBoxes() == 0 )
			{
				if( m_bSucceededAuthentication )
				{
					Singleton<SceneMgr>.Instance.ChangeScene( "Logo" , string.Empty );
				}
				else
				{
					Debug.Log( "Quit()" );
					Application.Quit();
				}
			}
		}

	}
	
} // namespace Dorratec
