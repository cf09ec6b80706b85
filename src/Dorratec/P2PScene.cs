/*
 * Lets the player host or join a two-player network session by typing an address and a port, then
 * moves to the selection scene once connected. OnGUI draws the fields and buttons and records
 * clicks in flags. In NORMAL state, Update turns those flags into a host or connect request and
 * switches to CONNECT, where it polls the network manager for success or failure. A dropped server
 * connection sends the state back to NORMAL.
 */
using UnityEngine;

namespace Dorratec
{
	public class P2PScene : MonoBehaviour
	{
		enum enumState
		{
			NORMAL,		// 通常状態
			CONNECT,	// 接続中
		}

		// Use this for initialization
		void Start ()
		{
		}

		bool btnHost, btnClient, btnBack;
		enumState m_eState;
		string ip = "203.0.113.10";

		// Update is called once per frame
		void Update ()
		{
			if( Singleton<SceneMgr>.Instance.IsLoading() )		// 暗転中ならスルー
				return;

			int nPort;
			// A port that fails to parse leaves bPort false, so Host and Connect do nothing while
			// Back still works.
			bool bPort = int.TryParse( GameSettings.strPort , out nPort );	// 数字でなければ何もしない
			switch( m_eState )
			{
			case enumState.NORMAL:		// 通常状態
				if( btnHost && bPort )
				{
					Singleton<NetworkMgr>.Instance.InitializeServer( 1 , nPort );
					m_eState = enumState.CONNECT;
				}
				else if( btnClient && bPort )
				{
					Singleton<NetworkMgr>.Instance.Connect( ip , nPort );
					m_eState = enumState.CONNECT;
				}
				else if( btnBack || Input.GetKeyDown( KeyCode.Escape ) )
				{
					Singleton<NetworkMgr>.Instance.Disconnect();
					Singleton<SceneMgr>.Instance.BackScene();
				}
				break;
	
			case enumState.CONNECT:		// 接続中
				// Success moves to the selection scene in network mode; a failed attempt returns
				// to NORMAL so the player can try again.
				if( Singleton<NetworkMgr>.Instance.IsConnected() )
				{
					Global.ePlayMode = enumPlayMode.NETWORK;
					Singleton<SceneMgr>.Instance.ChangeScene( "Select" , string.Empty );
				}
				if( Singleton<NetworkMgr>.Instance.IsFailedConnection() )
				{
					m_eState = enumState.NORMAL;
				}
				break;
			}
		}

		void OnDisconnectedFromServer( NetworkDisconnection mode )
		{
			m_eState = enumState.NORMAL;
		}
		
		void OnGUI()
		{
			// Cleared on every GUI pass, so a flag only holds a click from the pass that reported
			// it.
			btnHost = btnClient = btnBack = false;

			{
				// IP Address
				int centerX = Screen.width / 2;
				int centerY = Screen.height / 2;
				ip = GUI.TextField( new Rect( centerX - 100, centerY , 200, 30), ip  );
				centerY += 30;

				// Port Number
				GameSettings.strPort = GUI.TextField( new Rect( centerX - 100, centerY , 200, 30), GameSettings.strPort );
				centerY += 30;

				// ボタン表示
				if( GUI.Button( new Rect( centerX - 100, centerY , 200, 30), "Host" ) )
				{
					btnHost = true;
				}
				centerY += 30;
				if( GUI.Button( new Rect( centerX - 100, centerY , 200, 30), "Connect" ) )
				{
					btnClient = true;
				}
				centerY += 30;
				if( GUI.Button( new Rect( centerX - 100, centerY , 200, 30), "Back" ) )
				{
					btnBack = true;
				}
				centerY += 30;
			}
		}
	}


} // namespace Dorratec
