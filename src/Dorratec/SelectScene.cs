/*
 * Runs the networked pre-match screen, where both players pick a game mode, a stage, a team size
 * and the units to field by dragging unit figures onto pedestals. Each peer sends its selector
 * clicks, ready flag and pedestal picks to the server through RecvData, either on a click or once
 * a second. The server folds them into m_ServerData, wraps the indices and broadcasts the result
 * with RecvDummyData, which every peer copies into the fields the selectors display. When both
 * players are ready and every needed slot is filled, the server sends RecvFinalData, which stores
 * the choices in Global and loads the game scene. Between messages, Update animates the figures
 * locally.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Dorratec
{
	public class SelectScene : MonoBehaviour
	{
		private int m_nGameMode = 0;	// ゲームモード
		int m_nStage = 0;	// ステージ
		/// <summary>
		/// Zero-based team size: m_nNumUnit + 1 pedestals are in use, so 0 means one unit per side
		/// and 3 means four.
		/// </summary>
		int m_nNumUnit;		// 選ぶユニットの数

		/// <summary>
		/// World X and Z bounds of the walkable floor, taken from the MoveArea object in Start
		/// before that object is destroyed.
		/// </summary>
		float m_fMoveAreaLeft;
		float m_fMoveAreaRight;
		float m_fMoveAreaNear;
		float m_fMoveAreaFar;
		float m_fGravity = -9.8f * 2;
		float m_fMoveSpeed = 3f;

		/// <summary>
		/// Walking state for one figure; velo is integrated each frame and moveTo is the target the
		/// figure walks to.
		/// </summary>
		public class SelectUnit
		{
			public GameObject obj;
			public Vector3 velo = Vector3.zero;
			public Vector3 moveTo = Vector3.zero;
			public bool bGrounded = true;
		}
		List<SelectUnit> m_Units = new List<SelectUnit>();
		/// <summary>
		/// The figure the hand is holding, or null; the walking code skips it and pins it under the
		/// hand.
		/// </summary>
		SelectUnit m_rDragUnit;

		Vector3 m_vHandPos = Vector3.zero;
		GameObject[] m_Pedestals = new GameObject[4];

		/// <summary>
		/// This player's pick for each pedestal, as an index into m_Units, with -1 for an empty
		/// pedestal.
		/// </summary>
		int[] m_nSelectedUnits = { -1, -1, -1, -1 };

		Selector m_ModeSelector, m_StageSelector, m_UnitSelector;
		Timer m_Timer;

		bool m_bReady = false;

		Button m_BtnReady, m_BtnBack, m_BtnOption;


		void Start()
		{
			// The server is player 0 and the client is player 1; RecvData uses this number to put
			// the picks in slots 0-3 or 4-7 of m_ServerData.units.
			if( Network.isServer )
				Global.nPlayerNo = 0;
			else
				Global.nPlayerNo = 1;

			// 移動範囲(左上と右下)
			GameObject moveArea = GameObject.Find( "MoveArea" );
			// The object's scale is read as its size, so each bound is position ± half scale; e.g.
			// x = 2 with scale 6 gives left -1 and right 5.
			m_fMoveAreaLeft = moveArea.transform.position.x - moveArea.transform.localScale.x * 0.5f;
			m_fMoveAreaRight = moveArea.transform.position.x + moveArea.transform.localScale.x * 0.5f;
			m_fMoveAreaNear = moveArea.transform.position.z - moveArea.transform.localScale.z * 0.5f;
			m_fMoveAreaFar = moveArea.transform.position.z + moveArea.transform.localScale.z * 0.5f;
			Destroy( moveArea );

			for( int i = 0 ; i < GameSettings.m_UnitData.Count ; i++ )
			{
				string key = GameSettings.m_UnitData[ i ].key;
				string strFile = "Buff_ins/char/" + key + "/P_char_" + key;
				// Chosen before this unit is added, so GetFreeSpace only keeps clear of the
				// figures already placed.
				Vector3 pos = GetFreeSpace();
				Quaternion rot = Quaternion.Euler( 0 , 180 , 0 );
				SelectUnit unit = new SelectUnit();
				unit.obj = Instantiate( Resources.Load( strFile ) , pos , rot ) as GameObject;
				unit.obj.name = Utils.DeleteCloneString( unit.obj.name );
				unit.moveTo = pos;
				// The figure starts at twice its target position, with z no nearer than the near
				// bound, and walks in to moveTo.
				pos *= 2;
				if( pos.z < m_fMoveAreaNear ) pos.z = m_fMoveAreaNear;
				unit.obj.transform.position = pos;
				unit.obj.layer = LayerMask.NameToLayer( "Unit" );
				CapsuleCollider collider = unit.obj.AddComponent<CapsuleCollider>();
				collider.radius = 0.15f;
				collider.height = 0.9f;
				// Raises the capsule so its base sits at the figure's feet.
				collider.center = new Vector3( 0 , collider.height * 0.5f , 0 );
				m_Units.Add( unit );
			}

			// 台座を取得
			Transform transPedestals = GameObject.Find( "Pedestals" ).transform;
			for( int i = 0 ; i < transPedestals.childCount ; i++ )
			{
				Transform child = transPedestals.GetChild( i );
				m_Pedestals[ i ] = child.gameObject;
				// Pedestals start lowered at -0.4; Update raises the ones in use to 0.
				child.position = new Vector3( child.position.x , -0.4f , child.position.z );

				Vector3 pos = child.position;
				Quaternion rot = Quaternion.identity;
				GameObject normal = Instantiate( Resources.Load( "Buff_ins/field/charSelect/p_pedestals_normal" ) , pos , rot ) as GameObject;
				// Children are parented in this order, so Update treats child 0 as the normal
				// model, child 1 as the random model and, on pedestal 0 only, child 2 as the king
				// model.
				normal.transform.parent = child;
				GameObject random = Instantiate( Resources.Load( "Buff_ins/field/charSelect/p_pedestals_random" ) , pos , rot ) as GameObject;
				random.transform.parent = child;

				if( i == 0 )
				{
					GameObject king = Instantiate( Resources.Load( "Buff_ins/field/charSelect/p_Pedestals_King" ) , pos , rot ) as GameObject;
					king.transform.parent = child;
				}
			}


			// モードセレクタ生成
			m_ModeSelector = GameObject.Find( "Selector_Mode" ).AddComponent<Selector>();
			m_ModeSelector.Add( "Buff_data/UI/Textures/ui_gameMode_survival" , "サバイバル" , "キャラクターを全て倒すと勝ち。" );
			m_ModeSelector.Add( "Buff_data/UI/Textures/ui_gameMode_king" , "キング" , "キングを倒すと勝ち。" );
			m_ModeSelector.Add( "Buff_data/UI/Textures/ui_gameMode_survival" , "ランダム" , "ランダムで選択されたキャラクターで対戦する。" );

			// ステージセレクタ生成
			m_StageSelector = GameObject.Find( "Selector_Stage" ).AddComponent<Selector>();
			m_StageSelector.Add( "Buff_data/UI/Textures/ui_stagePic_magicForest" , "魔法の森" , "爆発するキノコが生える。" );
			m_StageSelector.Add( "Buff_data/UI/Textures/ui_stagePic_castle" , "大図書館" , string.Empty );
			m_StageSelector.Add( "Buff_data/UI/Textures/ui_stagePic_bamboo" , "迷いの竹林" , string.Empty );
			m_StageSelector.Add( "Buff_data/UI/Textures/ui_stagePic_heaven" , "天界" , string.Empty );
			m_StageSelector.Add( "Buff_data/UI/Textures/ui_stagePic_random" , "ランダム" , "ステージがランダムで選択される。" );

			// ユニットセレクタ
			m_UnitSelector = GameObject.Find( "Selector_Unit" ).AddComponent<Selector>();
			m_UnitSelector.Add( "Buff_data/UI/Textures/ui_unit_1" , string.Empty , "1対1" );
			m_UnitSelector.Add( "Buff_data/UI/Textures/ui_unit_2" , string.Empty , "2対2" );
			m_UnitSelector.Add( "Buff_data/UI/Textures/ui_unit_3" , string.Empty , "3対3" );
			m_UnitSelector.Add( "Buff_data/UI/Textures/ui_unit_4" , string.Empty , "4対4" );

			// ボタン
			m_BtnBack = GameObject.Find( "backButton" ).GetComponent<Button>();
			m_BtnOption = GameObject.Find( "optionButton" ).GetComponent<Button>();
			m_BtnReady = GameObject.Find( "ButtonReady" ).GetComponent<Button>();
			m_BtnReady.interactable = false;

			// きまぐれで中立化して戦うのもオツ
			m_ServerData.stage = Constants.strStageKeys.Length;
			// A stage index equal to the number of stage keys is the one RecvData replaces with a
			// random real stage before sending RecvFinalData.
			m_StageSelector.SetIndex( Constants.strStageKeys.Length );

			m_Timer = gameObject.AddComponent<Timer>();
		}

		void Update()
		{
			if( Singleton<SceneMgr>.Instance.IsLoading() )		// 暗転中ならスルー
				return;
			
			bool bClick = false;

			// 準備完了ボタン
			bool bUnselected = false;
			// Checks only the pedestals in use; e.g. m_nNumUnit 1 checks slots 0 and 1.
			for( int i = 0 ; i < m_nNumUnit + 1 ; i++ )
			{
				if( m_nSelectedUnits[ i ] == -1 )
				{
					bUnselected = true;
				}
			}
			// すべて選択されていない場合
			if( bUnselected && m_nGameMode != 2 )
			{
				// An empty slot cancels ready, except in mode 2, where the server draws the units
				// at random.
				m_bReady = false;
			}
			else
			{
				if( ButtonMgr.Instance.Clicked( m_BtnReady , "Next" ) )
				{
					m_bReady = true;
					bClick = true;   // サーバーに送信
				}
			}
			// The button stays disabled while ready, so it can't be pressed twice.
			m_BtnReady.interactable = !m_bReady;


			// サーバーデータを読み込む
			m_ModeSelector.SetIndex( m_nGameMode );
			m_StageSelector.SetIndex( m_nStage );
			m_UnitSelector.SetIndex( m_nNumUnit );


			// セレクタのクリック
			int modeClick = 0;
			int stageClick = 0;
			int numClick = 0;
			if( m_ModeSelector.ClickedLeft() ) modeClick = -1;
			if( m_ModeSelector.ClickedRight() ) modeClick = 1;
			if( m_StageSelector.ClickedLeft() ) stageClick = -1;
			if( m_StageSelector.ClickedRight() ) stageClick = 1;
			if( m_UnitSelector.ClickedLeft() ) numClick = -1;
			if( m_UnitSelector.ClickedRight() ) numClick = 1;
			if( modeClick + stageClick + numClick != 0 ) bClick = true;


			// 台座の表示切り替え
			if( m_nGameMode == 0 )	// サバイバルモード
			{
				// Survival shows the normal models, random mode shows the random models, and king
				// mode swaps pedestal 0's normal model for the king model.
				for( int i = 0 ; i < m_Pedestals.Length ; i++ )
				{
					m_Pedestals[ i ].transform.GetChild( 0 ).gameObject.SetActive( true );
					m_Pedestals[ i ].transform.GetChild( 1 ).gameObject.SetActive( false );
				}
				m_Pedestals[ 0 ].transform.GetChild( 2 ).gameObject.SetActive( false );
			}
			if( m_nGameMode == 1 )	// キングモード
			{
				for( int i = 0 ; i < m_Pedestals.Length ; i++ )
				{
					m_Pedestals[ i ].transform.GetChild( 0 ).gameObject.SetActive( true );
					m_Pedestals[ i ].transform.GetChild( 1 ).gameObject.SetActive( false );
				}
				m_Pedestals[ 0 ].transform.GetChild( 0 ).gameObject.SetActive( false );
				m_Pedestals[ 0 ].transform.GetChild( 2 ).gameObject.SetActive( true );
			}
			if( m_nGameMode == 2 )	// ランダムモード
			{
				for( int i = 0 ; i < m_Pedestals.Length ; i++ )
				{
					m_Pedestals[ i ].transform.GetChild( 0 ).gameObject.SetActive( false );
					m_Pedestals[ i ].transform.GetChild( 1 ).gameObject.SetActive( true );
				}
				m_Pedestals[ 0 ].transform.GetChild( 2 ).gameObject.SetActive( false );
			}

			// 台座を上下する
			for( int i = 0 ; i < m_Pedestals.Length ; i++ )
			{
				Vector3 pos = m_Pedestals[ i ].transform.position;
				// Pedestals 0 to m_nNumUnit are in use and rise to 0; the rest sink to -0.4.
				if( i <= m_nNumUnit )
					pos.y = 0;
				else
					pos.y = -0.4f;
				// Each pedestal eases toward its height by a factor of 5 × frame time, so it moves
				// over several frames.
				m_Pedestals[ i ].transform.position = Vector3.Lerp( m_Pedestals[ i ].transform.position , pos , 5f * Time.deltaTime );
			}
				
			// 手の画像
			m_vHandPos.y = 1.5f;

			{// プレートの当たり判定(手のX,Z)
				RaycastHit hitPlane = new RaycastHit();
				Ray rayPlane = Camera.main.ScreenPointToRay( Input.mousePosition );
				Collider plane = GameObject.Find( "Plane" ).GetComponent<Collider>();
				if( plane.Raycast( rayPlane , out hitPlane , Mathf.Infinity ) )
				{
					// 重なり判定検出位置
					m_vHandPos.x = hitPlane.point.x;
					// The hand sits 2.55 nearer in Z than the cursor's hit on the plane, at a
					// fixed height of 1.5.
					m_vHandPos.z = hitPlane.point.z - 2.55f;
				}
				GameObject.Find( "Hand" ).transform.position = m_vHandPos;
			}

			{// キャラクター当たり判定(手のY)
				SelectUnit hitUnit = null;
				RaycastHit hit = new RaycastHit();
				Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
				// Only the Unit layer is hit, and Start puts every figure on that layer.
				int mask = 1 << LayerMask.NameToLayer( "Unit" );
				if( Physics.Raycast( ray , out hit , Mathf.Infinity , mask ) )
					hitUnit = m_Units.Find( ( SelectUnit unit ) => { return unit.obj == hit.transform.gameObject; } );
				if( hitUnit != null && Input.GetMouseButtonDown( 0 ) )
				{
					m_rDragUnit = hitUnit;
					// 台座に上げたものは掴む
					for( int i = 0 ; i < m_nSelectedUnits.Length ; i++ )
					{
						// Picking a figure up from a pedestal clears that slot, so it must be
						// dropped again to count.
						if( m_nSelectedUnits[ i ] == m_Units.FindIndex( unit => unit == m_rDragUnit ) )
						{
							m_nSelectedUnits[ i ] = -1;
							break;
						}
					}
				}

				// 掴めるアイコンを表示
				if( m_rDragUnit != null )
				{
					CursorMgr.Instance.SetCursor( CursorMgr.ECursorType.GRAB );
				}
				else if( hitUnit != null )
				{
					CursorMgr.Instance.SetCursor( CursorMgr.ECursorType.HAND );
				}
				else
				{
					CursorMgr.Instance.SetCursor( CursorMgr.ECursorType.NORMAL );
				}
			}




			// 台座に置く(手を離す)
			if( Input.GetMouseButtonUp( 0 ) && m_rDragUnit != null )
			{
				// On release the figure goes to the nearest pedestal whose XZ centre is less than
				// 1 away; e.g. 0.6 from pedestal 1 and 0.8 from pedestal 2 picks pedestal 1.
				Vector3 pos = m_rDragUnit.obj.transform.position;
				int index = -1;		// 一応-1で初期化しておく
				float minDistance = float.MaxValue;
				for( int i = 0 ; i < m_Pedestals.Length ; i++ )
				{
					GameObject obj = m_Pedestals[ i ];
					Vector3 a = pos;
					a.y = 0;
					Vector3 b = obj.transform.position;
					b.y = 0;
					float distance = Vector3.Distance( a , b );
					if( distance < 1f && distance < minDistance )
					{
						index = i;
						minDistance = distance;
					}
				}
				if( index != -1 )	// 台座にいる
				{
					// 既に置かれているユニットは降ろす
					if( m_nSelectedUnits[ index ] != -1 )
						m_Units[ m_nSelectedUnits[ index ] ].moveTo = GetFreeSpace();
					// A figure already on that pedestal is sent to a free floor spot before the
					// new one takes the slot.
					m_nSelectedUnits[ index ] = m_Units.FindIndex( unit => unit == m_rDragUnit );
					m_rDragUnit.moveTo = m_Pedestals[ index ].transform.position;
				}
				else
				{
					// Dropped away from the pedestals, a figure inside the floor bounds stays
					// where it was released; outside them it walks to a random free spot.
					if(	pos.x < m_fMoveAreaLeft || m_fMoveAreaRight < pos.x
					   ||	pos.z < m_fMoveAreaNear || m_fMoveAreaFar < pos.z ) // 台座にいない
						m_rDragUnit.moveTo = GetFreeSpace();  // ランダム移動
					else
						m_rDragUnit.moveTo = pos;
				}
				m_rDragUnit = null;
			}

			// 掴んでいるユニットを手の位置まで移動させる
			if( m_rDragUnit != null )
			{
				// Held 0.8 below the hand with zero velocity, so no fall speed builds up while it
				// is carried.
				m_rDragUnit.obj.transform.position = m_vHandPos - new Vector3( 0 , 0.8f , 0 );
				m_rDragUnit.velo = Vector3.zero;
			}

			// 他ユニットの移動処理
			for( int i = 0 ; i < m_Units.Count ; i++ )
			{
				SelectUnit unit = m_Units[ i ];
				if( unit == m_rDragUnit ) continue;

				// Grounded status comes from the previous frame's ground check, so vertical speed
				// restarts from zero while a figure stands on the floor.
				if( unit.bGrounded )
					unit.velo.y = 0;
				Vector3 pos = unit.obj.transform.position;
				// Within one frame's step the figure snaps to its target; at speed 3 and 60 fps
				// that step is 0.05.
				if( Vector3.Distance( pos , unit.moveTo ) <= m_fMoveSpeed * Time.deltaTime )
				{
					pos = unit.moveTo;
					unit.velo.x = unit.velo.z = 0;
				}
				else
				{
					Vector3 dir = ( unit.moveTo - pos ).normalized;
					unit.velo.x = dir.x * m_fMoveSpeed;
					unit.velo.z = dir.z * m_fMoveSpeed;
				}
				// Gravity is -19.6 per second squared, and the height is then clamped to the range
				// 0 to 5.
				unit.velo.y += m_fGravity * Time.deltaTime;
				pos += unit.velo * Time.deltaTime;
				pos.y = Mathf.Clamp( pos.y , 0 , 5.0f );

				unit.obj.transform.position = pos;
			}

			// 地面当たり判定
			m_Units.ForEach( unit =>
			{
				unit.bGrounded = false;
				RaycastHit hit = new RaycastHit();
				Vector3 pos = unit.obj.transform.position;
				int mask = ~( 1 << LayerMask.NameToLayer( "Unit" ) );
				Ray ray = new Ray( new Vector3( pos.x , 10.0f , pos.z ) , Vector3.down );
				// The ray is cast down from height 10 and ignores figures; a figure at or within
				// 0.01 above the hit point is grounded and snapped onto it.
				if( Physics.Raycast( ray , out hit , Mathf.Infinity , mask ) )
				{
					if( pos.y <= hit.point.y + 0.01f )
					{
						unit.bGrounded = true;
						unit.obj.transform.position = hit.point;
					}
				}
			} );

			// 向きのセット
			m_Units.ForEach( unit =>
			{
				// Child 0 of each figure carries the animations.
				GameObject piece = unit.obj.transform.GetChild( 0 ).gameObject;
				if( unit.bGrounded )
				{
					Vector3 pos = unit.obj.transform.position;
					Vector3 move = unit.moveTo;
					pos.y = move.y = 0;
					Vector3 vdir = ( move - pos ).normalized;
					Quaternion rot = unit.obj.transform.rotation;
					// Less than 0.1 from the target on the floor plane counts as arrived, which
					// plays idle and turns back to the 180° yaw Start gives figures; otherwise the
					// figure walks facing its target, and an airborne figure plays dm00.
					if( Vector3.Distance( pos , move ) < 0.1f )
					{
						piece.animation.CrossFade( "st00" , 0.1f );   // 移動完了
						rot = Quaternion.Lerp( rot , Quaternion.Euler( 0f , 180f , 0f ) , 5f * Time.deltaTime );
					}
					else
					{
						piece.animation.CrossFade( "mv00" , 0.1f );   // 移動中
						rot = Quaternion.Lerp( rot , Quaternion.LookRotation( vdir ) , 5f * Time.deltaTime );
					}
					unit.obj.transform.rotation = rot;
				}
				else
				{
					piece.animation.CrossFade( "dm00" , 0.1f );   // ダウン中
				}
			} );

			// 前後ボタン
			if( ButtonMgr.Instance.Clicked( m_BtnOption , "Next" ) )
			{
				OptionWindow.Instance.Open();
			}


			// サーバーとクライアントどちらも実行
			if( bClick || m_Timer.Check( "send_data" , 1.0f ))
			{
				// Sent to all peers, but RecvData returns at once on clients, so only the server
				// acts on it.
				if( Network.peerType != NetworkPeerType.Disconnected )
				{
					networkView.RPC( "RecvData" ,
					                 RPCMode.All ,
					                 Global.nPlayerNo ,
					                 m_bReady ,
					                 m_nSelectedUnits ,
					                 modeClick ,
					                 stageClick ,
					                 numClick );
				}
			}


			// ロビーへ行く
			if( !Singleton<NetworkMgr>.Instance.IsConnected() || ButtonMgr.Instance.Clicked( m_BtnBack , "Prev" ) )
			{
				// Losing the connection or pressing back both disconnect and return to the title
				// scene.
				Singleton<NetworkMgr>.Instance.Disconnect();
				Singleton<SceneMgr>.Instance.ChangeScene( "Title" , string.Empty );
			}
		}
	
		Vector3 GetFreeSpace()
		{
			Vector3 pos = Vector3.zero;
			// Tries up to 999 random floor points and keeps the first that is more than 1 from
			// every figure's target; if all fail, it returns the last one tried.
			for( int i = 0 ; i < 999 ; i++ )
			{
				pos = new Vector3( Random.Range( m_fMoveAreaLeft, m_fMoveAreaRight )
				                  , 0
				                 , Random.Range( m_fMoveAreaNear, m_fMoveAreaFar ) );
				SelectUnit hit = m_Units.Find( ( SelectUnit obj ) => { return Vector3.Distance( pos , obj.moveTo ) <= 1f; } );
				if( hit == null ) break;
			}
			return pos;
		}

		void OnGUI()
		{
		}

		/// <summary>
		/// True when units has exactly length entries and each entry is -1 or a valid index into
		/// GameSettings.m_UnitData.
		/// </summary>
		bool IsValidUnits( int[] units , int length )
		{
			if( units == null || units.Length != length )
				return false;
			foreach( int unit in units )
			{
				if( unit < -1 || unit >= GameSettings.m_UnitData.Count )
					return false;
			}
			return true;
		}

		/// <summary>
		/// Server broadcast of mode, stage and team size; out-of-range values are dropped, and
		/// valid ones reach the selectors on the next Update.
		/// </summary>
		[RPC]
		void RecvDummyData( int mode , int stage , int num )
		{
			if( mode < 0 || mode >= m_ModeSelector.GetListCount() )
				return;
			if( stage < 0 || stage >= m_StageSelector.GetListCount() )
				return;
			if( num < 0 || num >= m_nSelectedUnits.Length || num >= m_Pedestals.Length )
				return;
			m_nGameMode = mode;
			m_nStage = stage;
			m_nNumUnit = num;
		}

		/// <summary>
		/// 確認用
		/// </summary>
		/// <param name="mode">Mode.</param>
		/// <param name="stage">Stage.</param>
		/// <param name="units">Units.</param>
		[RPC]
		void RecvFinalData( int mode , int stage , int[] units )
		{
			// Sent once the server has applied the choices; units must have eight entries, player
			// 0's in slots 0-3 and player 1's in 4-7, before the choices are stored in Global and
			// the game scene loads with the stage named from strStageKeys.
			if( mode < 0 || mode >= m_ModeSelector.GetListCount() )
				return;
			if( stage < 0 || stage >= Constants.strStageKeys.Length )
				return;
			if( !IsValidUnits( units , m_ServerData.units.Length ) )
				return;
			Global.eGameMode = (enumGameMode)mode;
			Global.nSelectedStage = stage;
			Global.nSelectedUnits = units;
			string next = "Stage_" + Constants.strStageKeys[ stage ];
			Singleton<SceneMgr>.Instance.ChangeScene( "Game" , next );
		}

		/// <summary>
		/// Merged selection kept on the server; once apply is set, later clicks and picks are no
		/// longer merged.
		/// </summary>
		public class ServerData
		{
			public int mode = 0;
			public int stage = 0;
			public int num = 0;
			public bool ready1p = false;
			public bool ready2p = false;
			public bool apply = false;
			public int[] units = { -1 , -1 , -1 , -1 , -1 , -1 , -1 , -1 };
		}
		ServerData m_ServerData = new ServerData();

		[RPC]
		void RecvData( int player , bool ready , int[] units , int modeClick , int stageClick , int numClick )
		{
			// サーバー以外スルー
			if( Network.isClient )
				return;

			// Each player's picks must have four entries, matching m_nSelectedUnits.
			if( !IsValidUnits( units , m_nSelectedUnits.Length ) )
				return;

			// 適用されているかどうか
			if( !m_ServerData.apply )
			{
				// Clicks wrap around the selector lists; e.g. with three modes, mode 2 plus a
				// right click becomes 0, and mode 0 plus a left click becomes 2.
				m_ServerData.mode += modeClick;
				m_ServerData.stage += stageClick;
				m_ServerData.num += numClick;
				if( m_ServerData.mode < 0 ) m_ServerData.mode = m_ModeSelector.GetListCount() - 1;
				if( m_ServerData.mode > m_ModeSelector.GetListCount() - 1 ) m_ServerData.mode = 0;
				if( m_ServerData.stage < 0 ) m_ServerData.stage = m_StageSelector.GetListCount() - 1;
				if( m_ServerData.stage > m_StageSelector.GetListCount() - 1 ) m_ServerData.stage = 0;
				if( m_ServerData.num < 0 ) m_ServerData.num = m_UnitSelector.GetListCount() - 1;
				if( m_ServerData.num > m_UnitSelector.GetListCount() - 1 ) m_ServerData.num = 0;
				
				if( player == 0 )
					m_ServerData.ready1p = ready;
				else
					m_ServerData.ready2p = ready;

				if( m_ServerData.mode != 2 )
				{
					if( player == 0 )
						units.CopyTo( m_ServerData.units , 0 );
					else
						units.CopyTo( m_ServerData.units , 4 );
					// 両方選んでいるか判定
					bool bUnselected = false;
					// Both players' in-use slots must be filled before apply is set; e.g. num 1
					// checks slots 0-1 and 4-5.
					for( int i = 0 + 0 ; i < 0 + m_ServerData.num + 1 ; i++ )
					{
						if( m_ServerData.units[ i ] == -1 ) bUnselected = true;
					}
					for( int i = 0 + 4 ; i < 4 + m_ServerData.num + 1 ; i++ )
					{
						if( m_ServerData.units[ i ] == -1 ) bUnselected = true;
					}
					// Slots beyond the team size are cleared in both halves, so picks left from a
					// larger team are not sent.
					for( int i = m_ServerData.num + 1 ; i < 4 ; i++ )
					{
						m_ServerData.units[ i ] = -1;
						m_ServerData.units[ i + 4 ] = -1;
					}
					if( !bUnselected && m_ServerData.ready1p && m_ServerData.ready2p )
						m_ServerData.apply = true;
				}
				else
				{
					if( m_ServerData.ready1p && m_ServerData.ready2p )
					{
						// Random mode fills a list 0..n-1 over all units and shuffles it, then
						// gives player 0 entries 0-3 of one shuffle and player 1 entries 4-7 of a
						// second shuffle.
						int[] shuffledUnits = new int[ GameSettings.m_UnitData.Count ];
						for( int i = 0 ; i < shuffledUnits.Length ; i++ )
							shuffledUnits[ i ] = i;
						Utils.Shuffle( shuffledUnits );
						for( int i = 0 + 0 ; i < 0 + 4 ; i++ )
							m_ServerData.units[ i ] = shuffledUnits[ i ];
						Utils.Shuffle( shuffledUnits );
						for( int i = 0 + 4 ; i < 4 + 4 ; i++ )
							m_ServerData.units[ i ] = shuffledUnits[ i ];
						for( int i = m_ServerData.num + 1 ; i < 4 ; i++ )
						{
							m_ServerData.units[ i ] = -1;
							m_ServerData.units[ i + 4 ] = -1;
						}
						m_ServerData.apply = true;
					}
				}
			}
			// RecvDummyData goes out on every RecvData, so peers keep resyncing; once apply is
			// set, RecvFinalData is sent as well.
			if( Network.peerType != NetworkPeerType.Disconnected )
			{
				networkView.RPC( "RecvDummyData" ,
				                 RPCMode.All ,
				                 m_ServerData.mode ,
				                 m_ServerData.stage ,
				                 m_ServerData.num );

				if( m_ServerData.apply )
				{
					// ランダムオンリー
					if( m_ServerData.stage == Constants.strStageKeys.Length )
					{
						// The random-stage index is swapped for a real stage, seeded from the tick
						// count, before the broadcast.
						Random.seed = System.Environment.TickCount;
						m_ServerData.stage = Random.Range( 0 , Constants.strStageKeys.Length );
					}
					networkView.RPC( "RecvFinalData" ,
					                 RPCMode.All ,
					                 m_ServerData.mode ,
					                 m_ServerData.stage ,
					                 m_ServerData.units );


				}
			}

		}

		void OnPlayerConnected( NetworkPlayer player )
		{

		}
		/// <summary>
		/// When the client leaves, its ready flag and the apply latch are cleared, so the server
		/// accepts new picks again.
		/// </summary>
		void OnPlayerDisconnected( NetworkPlayer player )
		{
			m_ServerData.apply = false;
			m_ServerData.ready2p = false;
		}


	}
	

} // namespace Dorratec
