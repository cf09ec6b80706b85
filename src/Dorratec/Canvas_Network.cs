/*
 * Runs the online lobby on Unity's legacy MasterServer. Hosts are requested under a fixed game
 * type name. Each polled host becomes a Room row in a scroll view, and the host comment is parsed
 * as key=value lines for the player name, password flag and icon. In the NORMAL state the join,
 * refresh, create and back buttons are handled. After a join or a host registration the state
 * becomes CONNECTION_WAIT, which only returns to NORMAL when NetworkMgr reports a failed
 * connection. Whenever NetworkMgr reports a connection, settings are saved and the Select scene is
 * loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Dorratec
{
	public class Canvas_Network : MonoBehaviour
	{
		/// <summary>
		/// NORMAL accepts lobby input. CONNECTION_WAIT ignores the buttons until the connection
		/// attempt fails.
		/// </summary>
		enum State
		{
			NORMAL,
			CONNECTION_WAIT,
		}
		
		/// <summary>
		/// One listed host: values parsed from its HostData and comment, plus the row widgets
		/// filled in when the row is built.
		/// </summary>
		private class Room
		{
			public	HostData	hostData;
			public	Text		textPlayer;
			public	Text		textRoom;
			public	InputField	fieldPW;
			public	Button		btnJoin;

			public	string		strPlayerName;
			public	string		strRoomName;
			public	string		strPW;
			public	bool		bFull;

			public	string		strIP;
			public	string		strPort;

			// 相手の情報
			public	string		strIconKey;
			public	int			nIconRank;
		}

		/// <summary>
		/// Row i is placed at y = -37 * i.
		/// </summary>
		const float		m_fRoomHeight	= 37;

		State			m_eState;
		List<Room> 		m_Rooms			= new List<Room>();

		// 参照
		string 			m_strGameTypeName;
		Window			m_Window;
		RawImage		m_rawImagePlayerIcon;
		Text			m_textPlayerName;
		Button			m_btnCreate;
		Button			m_btnOption;
		Button			m_btnRefresh;
		Button			m_btnBack;
		InputField		m_fieldPort;
		InputField		m_fieldRoomName;
		InputField		m_fieldPassword;
		Object			m_RoomObject;
		ScrollRect		m_ScrollRect;

		void Awake()
		{
			// Hosts are registered and requested under this same string, so the lobby only lists
			// hosts that use it.
			m_strGameTypeName	= "ss_tht_2.00";
			MasterServer.ClearHostList();
			MasterServer.RequestHostList( m_strGameTypeName );

			m_Window			= Utils.FindChild(transform, "p_UI_online").gameObject.AddComponent<Window>();
			m_rawImagePlayerIcon= Utils.FindChild(transform, "PlayerIcon").GetComponent<RawImage>();
			m_textPlayerName	= Utils.FindChild(transform, "PlayerName").GetComponent<Text>();
			m_btnCreate			= Utils.FindChild(transform, "button_CreateRoom").GetComponent<Button>();
			m_btnOption			= Utils.FindChild(transform, "optionButton").GetComponent<Button>();
			m_btnRefresh		= Utils.FindChild(transform, "refreshButton").GetComponent<Button>();
			m_btnBack			= Utils.FindChild(transform, "backButton").GetComponent<Button>();
			m_fieldPort			= Utils.FindChild(transform, "portField").GetComponent<InputField>();
			m_fieldRoomName		= Utils.FindChild(transform, "roomNameField").GetComponent<InputField>();
			m_fieldPassword		= Utils.FindChild(transform, "passwordField").GetComponent<InputField>();
			m_ScrollRect		= Utils.FindChild(transform, "ScrollView").GetComponent<ScrollRect>();

			// 部屋情報UI(Resource)
			m_RoomObject		= Resources.Load("Buff_ins/UI/p_UI_Room");
		}

		void Start()
		{
		}
		
		void Update()
		{
			if( Singleton<SceneMgr>.Instance.IsLoading() || m_Window.IsClosed() )
				return;

			int nRank	= 0;
			// The rank of the player's own icon is also written into the comment of a hosted room.
			GameSettings.UnitData iconUnit	= GameSettings.m_UnitData.Find( (GameSettings.UnitData obj) => { return obj.key == GameSettings.strIcon; } );
			if( iconUnit != null )
			{
				nRank						= iconUnit.GetRank();
				m_rawImagePlayerIcon.texture	= iconUnit.GetIconTexture();
			}

			{
				// ロビーサーバからルーム一覧を受信
				int nRoomNum	= MasterServer.PollHostList().Length;
				// The list is rebuilt only when a poll returns hosts. An empty poll leaves the
				// previous rows in place.
				if( nRoomNum > 0 )
				{
					Debug.Log( "ルームリスト受信 " + nRoomNum );
					HostData[] hostData	= new HostData[nRoomNum];
					MasterServer.PollHostList().CopyTo( hostData, 0 );
					// The hosts are copied first and then the list is cleared, so the same result
					// is not processed again next frame.
					MasterServer.ClearHostList();
					m_Rooms.Clear();
					foreach( HostData data in hostData )
					{
						Room room		= new Room();
						room.hostData	= data;
						room.strPort	= data.port.ToString();
						room.strIP		= data.ip[0];
						room.strRoomName= data.gameName;
						room.bFull		= (data.connectedPlayers == data.playerLimit);
						// コメントのパースを行うのだー
						string[] lines		= data.comment.Split( new char[]{'\r','\n'}, System.StringSplitOptions.RemoveEmptyEntries );
						Hashtable table		= new Hashtable();
						foreach( var l in lines )
						{
							string[] valTbl	= l.Split( new char[]{'='}, 2 );
							if( valTbl.Length == 2 )
								table[valTbl[0]] = valTbl[1];
						}
						room.strPW			= Utils.GetHashValue<string>(table, "pw", string.Empty);
						room.strPlayerName	= Utils.GetHashValue<string>(table, "player", "player");
						// The first three characters are the icon key and the rest is the rank.
						// "abc12" gives key "abc" and rank 12, clamped to [0, table length]. A
						// value of three characters or fewer leaves the key null and the rank 0.
						string strIconData	= Utils.GetHashValue<string>(table, "icon", "rmu" + 0);	// 最低キーワード+0でデフォルト値
						if( strIconData.Length > 3 ){
							room.strIconKey		= strIconData.Substring( 0, 3 );
							int nIconRank		= 0;
							int.TryParse( strIconData.Substring(3), out nIconRank );
							room.nIconRank		= Mathf.Clamp( nIconRank, 0, Constants.nIconRankUpTable.Length );
						}
						m_Rooms.Add(room);
					}

					{
						// 子はみんな排除!!
						for( int i = 0; i < m_ScrollRect.content.childCount; i++ )
						{
							Destroy( m_ScrollRect.content.GetChild(i).gameObject );
						}

						// UI生成処理
						for( int i = 0; i < m_Rooms.Count; i++ )
						{
							GameObject	ui	= Instantiate(m_RoomObject, new Vector3(5,-m_fRoomHeight * i,0), Quaternion.identity) as GameObject;
							Transform	trans	= ui.transform;
							trans.SetParent( m_ScrollRect.content, false );

							Room	room		= m_Rooms[i];
							// 情報を入れてく
							Utils.FindChild( trans, "playerName" ).GetComponent<Text>().text	= room.strPlayerName;
							Utils.FindChild( trans, "roomName" ).GetComponent<Text>().text		= room.strRoomName;
						
							// 後で使う参照を貰っておく
							room.fieldPW		= Utils.FindChild( trans, "passwordField" ).GetComponent<InputField>();
							room.btnJoin		= Utils.FindChild( trans, "button_EnterRoom" ).GetComponent<Button>();

							// 空の時は入力も許可しない
							room.fieldPW.interactable	= room.strPW != string.Empty;

							// 相手のアイコンを表示することにしました
							RawImage	rawIcon	= Utils.FindChild( trans, "icon_image" ).GetComponent<RawImage>();
							// The texture path joins the icon key and rank, e.g. "abc_2".
							rawIcon.texture		= Resources.Load<Texture>("Buff_data/UI/charIcon/" + room.strIconKey + "_" + room.nIconRank);
						}
					}
				}

				// ステート毎の処理
				switch( m_eState )
				{
					case State.NORMAL:
						// 入力情報を保存
						GameSettings.strRoomName	= m_fieldRoomName.text;
						GameSettings.strPassword	= m_fieldPassword.text;
						GameSettings.strPort		= m_fieldPort.text;

						// 接続ボタン
						HostData joinRoom = null;
						string strJoinPW = string.Empty;
						m_Rooms.ForEach( (Room room) =>
						{
							// Join is enabled when the room has no password or something has been
							// typed.
							room.btnJoin.interactable	= room.strPW == string.Empty || room.fieldPW.text != string.Empty;
							if( ButtonMgr.Instance.Clicked( room.btnJoin, "Next" ) )
							{
								// If several join buttons report a click in the same frame, the
								// last room in the list wins.
								joinRoom	= room.hostData;
								strJoinPW	= room.fieldPW.text;
								Global.nOthersIconRank	= room.nIconRank;
							}
						} );

						if( joinRoom != null )
						{
							m_eState	= State.CONNECTION_WAIT;
							Singleton<NetworkMgr>.Instance.Connect( joinRoom, strJoinPW );
							break;
						}

						// 再取得ボタン
						if( ButtonMgr.Instance.Clicked( m_btnRefresh, "Next" ) )
						{
							// The new list arrives in a later frame through PollHostList above.
							MasterServer.RequestHostList( m_strGameTypeName );
							break;
						}

						// 部屋作成する
						if( ButtonMgr.Instance.Clicked( m_btnCreate, "Next" ) )
						{
							// すでにサーバは建っている場合は処理しない模様
							int nPort;
							// Hosting is skipped when this client is already a server or the port
							// text is not an integer. The state then stays NORMAL.
							if( !Network.isServer && int.TryParse( GameSettings.strPort, out nPort ) )
							{
								// パスワードはホストが照合する
								Network.incomingPassword	= GameSettings.strPassword;
								if( Singleton<NetworkMgr>.Instance.InitializeServer( 1, nPort ) )
								{
									string strComment	= string.Empty;
									// Builds the comment in the format parsed above, e.g.
									// "player=Name", "pw=1" and "icon=abc2" on separate lines. The
									// pw line is empty when there is no password.
									strComment			= strComment + "player=" + GameSettings.strPlayerName		+ System.Environment.NewLine;	// プレイヤー名
									strComment			= strComment + "pw=" + (GameSettings.strPassword != string.Empty ? "1" : string.Empty)	+ System.Environment.NewLine;	// パスワードの有無
									strComment			= strComment + "icon=" + GameSettings.strIcon + nRank	+ System.Environment.NewLine;	// アイコン
									string strName		= GameSettings.strRoomName;
									// A blank room name is replaced by a single space.
									if( strName == string.Empty ) strName = " ";
									MasterServer.updateRate	= 0;
									MasterServer.RegisterHost( m_strGameTypeName, strName, strComment );
									
									m_eState			= State.CONNECTION_WAIT;
								}
							}
							break;
						}

						// 戻るボタン
						if( ButtonMgr.Instance.Clicked( m_btnBack, "Prev" ) )
						{
							// Disconnects before closing, so an open server or connection is not
							// left running behind the menu.
							Singleton<NetworkMgr>.Instance.Disconnect();
							m_Window.Close();
							break;
						}
						break;
					case State.CONNECTION_WAIT:
						// A successful connection is handled by the IsConnected check below, not
						// here.
						if(Singleton<NetworkMgr>.Instance.IsFailedConnection())
						{
							m_eState		= State.NORMAL;
						}
						break;
				}

				// 機能するならUIセットにいれちゃうけど。めんどいらしいからここで
				if(ButtonMgr.Instance.Clicked( m_btnOption, "Next" ))
					OptionWindow.Instance.Open();
			}

			// 接続が完了すれば選択画面へ
			if(Singleton<NetworkMgr>.Instance.IsConnected())
			{
				GameSettings.Save();
				Singleton<SceneMgr>.Instance.ChangeScene("Select", string.Empty);
			}
		}

		public void Open()
		{
			// Opening requests a fresh list and copies the saved settings back into the input
			// fields.
			MasterServer.RequestHostList( m_strGameTypeName );
			m_textPlayerName.text	= GameSettings.strPlayerName;
			m_fieldPort.text		= GameSettings.strPort;
			m_fieldRoomName.text	= GameSettings.strRoomName;
			m_fieldPassword.text	= GameSettings.strPassword;
			m_Window.Open();
		}
		public bool IsClosed()
		{
			return m_Window.IsClosed();
		}
	}
}	// namespace Dorratec
