/*
 * Runs the single-player quest list. Start creates one row per entry of GameSettings.m_Quests,
 * with the quest name and a clear marker, and keeps the rows in the same index order. Update
 * selects a quest on click, moves the highlight to its row, and on the enter button sets the
 * Global play settings and loads the Game scene with the quest's scene. Open resets the scrollbar
 * and shows the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Dorratec
{
	public class Canvas_Single : MonoBehaviour
	{
		private class Quest
		{
			public	GameObject	ui;
			public	Button		btn;
		}

		/// <summary>
		/// Row i is placed at y = -37 * i.
		/// </summary>
		const float		m_fRoomHeight	= 37;

		void Awake()
		{
			m_Window			= transform.GetChild(0).gameObject.AddComponent<Window>();
			m_Scrollbar			= Utils.FindChild(transform, "_Scrollbar").GetComponent<Scrollbar>();
		}

		void Start()
		{
			m_btnOption			= Utils.FindChild( transform, "optionButton"		).GetComponent<Button>();
			m_btnBack			= Utils.FindChild( transform, "backButton"			).GetComponent<Button>();
			m_btnEnterGame		= Utils.FindChild( transform, "button_EnterGame"	).GetComponent<Button>();
			m_imgSelected		= Utils.FindChild(transform, "Selected").GetComponent<Image>();
			m_ScrollRect		= Utils.FindChild(transform, "ScrollView").GetComponent<ScrollRect>();

			// 部屋情報UI(Resource)
			m_QuestObject		= Resources.Load("Buff_ins/UI/p_UI_Quest");

			// UI生成処理 Resourceから生成
			for( int i = 0; i < GameSettings.m_Quests.Length; i++ )
			{
				// データはゲーム内のデータベースから収得
				// 生成
				Quest quest		= new Quest();
				// worldPositionStays is false, so (-16, -37 * i) becomes a local position inside
				// the scroll content.
				quest.ui		= Instantiate( m_QuestObject, new Vector3(-16,-m_fRoomHeight * i,0), Quaternion.identity ) as GameObject;
				Transform trans	= quest.ui.transform;
				trans.SetParent( m_ScrollRect.content, false );
				quest.btn		= Utils.FindChild( trans, "button_EnterRoom" ).GetComponent<Button>();
				m_Quests.Add(quest);

				// 情報を入れてく
				Utils.FindChild( trans, "QuestName" ).GetComponent<Text>().text	= GameSettings.m_Quests[i].name;
				Utils.FindChild( trans, "Clear" ).gameObject.SetActive(GameSettings.m_Quests[i].cleared);
			}
		}

		void Update()
		{
			if( Singleton<SceneMgr>.Instance.IsLoading() || m_Window.IsClosed() )
				return;

			for( int i = 0; i < m_Quests.Count; ++i )
			{
				if( ButtonMgr.Instance.Clicked( m_Quests[i].btn, "Next" ) )
				{
					// The loop breaks here, so only the first clicked row in a frame is taken.
					// m_Quests and GameSettings.m_Quests share indices.
					m_rSelectedQuest	= GameSettings.m_Quests[i];
					m_imgSelected.transform.position	= m_Quests[i].ui.transform.position;
					break;
				}
			}

			// The highlight stays hidden until a quest has been chosen.
			m_imgSelected.gameObject.SetActive(m_rSelectedQuest != null);

			// 決定ボタン
			if(ButtonMgr.Instance.Clicked( m_btnEnterGame, "Next" ) && m_rSelectedQuest != null )
			{
				// 一回はボデーを譲る
				Global.nPlayerNo	= 0;
				Global.ePlayMode	= enumPlayMode.SINGLE;

				// ゲームルールを決定
				if( m_rSelectedQuest.condition == 0 )		Global.eGameMode	= enumGameMode.NORMAL;
				else if( m_rSelectedQuest.condition == 1 )	Global.eGameMode	= enumGameMode.GOAL;

				// モード移項
				// 守護者とか、ギミックなどレベル内のデータが必要な場合のみ、ゲーム進行に合わせて割り当てられる
				Singleton<SceneMgr>.Instance.ChangeScene( "Game", m_rSelectedQuest.scene );
			}

			// 戻るボタン
			if(ButtonMgr.Instance.Clicked( m_btnBack, "Prev" ))
			{
				m_Window.Close();
			}
			// オプションボタン
			if(ButtonMgr.Instance.Clicked( m_btnOption, "Next" ))
				OptionWindow.Instance.Open();
		}

		public void Open()
		{
			// Resets the scrollbar to value 1 each time the window opens.
			m_Scrollbar.value	= 1;
			m_Window.Open();
		}
		public bool IsClosed()
		{
			return m_Window.IsClosed();
		}
		Window			m_Window;

		// 外部参照
		Button			m_btnOption;
		Button			m_btnBack;
		Button			m_btnEnterGame;
		Image			m_imgSelected;

		// リソース参照
		Object			m_QuestObject;
		ScrollRect		m_ScrollRect;

		// それ以外
		Scrollbar		m_Scrollbar;
		List<Quest>		m_Quests	= new List<Quest>();
		/// <summary>
		/// Null until a row is clicked. The selection is kept when the window is closed and
		/// reopened.
		/// </summary>
		GameSettings.Quest	m_rSelectedQuest;
	}
}	// namespace Dorratec
