/*
 * Runs the in-match HUD. Start looks up the ready, option and leave buttons, the
 * leave-confirmation window and the hidden result panel by child name. Update then opens the
 * option or leave windows on click and animates the result text while the panel is visible. Match
 * logic elsewhere polls ClickedReady, ClickedLeave, ClickedBack and ClosedResult, and calls
 * OpenResult when a match ends. Every reference is filled in Start, so these public methods fail
 * if they are called before Start has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Dorratec
{
	public class Canvas_Game : MonoBehaviour
	{
		void Start()
		{
			m_btnReady	= Utils.FindChild(transform, "button_ok").GetComponent<Button>();
			m_btnOption	= Utils.FindChild(transform, "optionButton").GetComponent<Button>();
			m_btnLeave	= Utils.FindChild(transform, "backButton").GetComponent<Button>();

			Transform window					= Utils.FindChild(transform, "p_UI_battle_leaveWindow");
			m_LeaveWindow						= window.gameObject.AddComponent<Window>();
			m_textLeaveMsg						= Utils.FindChild(window, "msgText").GetComponent<Text>();
			m_btnLeaveYes						= Utils.FindChild(window, "button_yes").GetComponent<Button>();
			m_btnLeaveNo						= Utils.FindChild(window, "button_no").GetComponent<Button>();

			m_ResultUI							= Utils.FindChild(transform, "p_UI_result").gameObject;
			m_textResult						= Utils.FindChild(m_ResultUI.transform, "result").GetComponent<Text>();
			m_textResultTitle					= Utils.FindChild(m_ResultUI.transform, "title").GetComponent<Text>();
			m_btnResultBack						= Utils.FindChild(m_ResultUI.transform, "backButton").GetComponent<Button>();

			// The result text starts ten times too large, and Update lerps it back to 1 while the
			// panel is active, so the text shrinks in when the result opens.
			m_textResult.transform.localScale	= new Vector3( 10, 10, 1 );
			m_ResultUI.SetActive( false );
		}

		void Update()
		{
			if(ButtonMgr.Instance.Clicked( m_btnOption,		"Next" ))
				OptionWindow.Instance.Open();

			if(ButtonMgr.Instance.Clicked( m_btnLeave,		"Next" ))
				m_LeaveWindow.Open();

			// Yes and No both close the window here; the match code reads a Yes press separately
			// through ClickedLeave.
			if( ButtonMgr.Instance.Clicked( m_btnLeaveNo, 	"Next" ) ||
				ButtonMgr.Instance.Clicked( m_btnLeaveYes, 	"Next" ))
				m_LeaveWindow.Close();

			if( m_ResultUI.activeSelf )
			{
				// Vector3.Lerp clamps its factor to 1. At 60 fps the factor is about 0.33, so x
				// goes 10 → 7 → 5 → 3.7 and closes on 1; at frame times over 0.05 s it snaps to 1
				// at once.
				m_textResult.transform.localScale = Vector3.Lerp( m_textResult.transform.localScale, Vector3.one, 20.0f * Time.deltaTime );
			}
		}

		// マッチング前のゲーム準備待ちステート
		public bool ClickedReady()
		{
			return ButtonMgr.Instance.Clicked( m_btnReady, "Next" );
		}

		public void SetReadyButtonInteractable( bool b )
		{
			m_btnReady.interactable	= b;
		}

		public bool ClosedResult()
		{
			return !m_ResultUI.activeSelf;
		}

		public void OpenResult( string title, string result, List<string> keys, int point )
		{
			// Returns at once while the panel is already shown, so a second call cannot spawn a
			// duplicate set of icons.
			if( !ClosedResult() )
				return;

			m_ResultUI.SetActive( true );
			
			m_textResultTitle.text	= title;
			m_textResult.text		= result;

			// 表示する顔アイコンを作成
			for( int i = 0; i < keys.Count; i++ )
			{
				float fIconSize	= 100.0f;
				// Centres the row of icons on x = 0, 100 units apart. Two keys give x = -50 and
				// 50; three keys give -100, 0 and 100.
				Vector3 vIconPos = new Vector3( fIconSize * i - fIconSize * 0.5f * (keys.Count - 1), -25, 0 );

				GameObject uiIconGO	= Instantiate( Resources.Load("Buff_ins/UI/p_UI_Icon"), vIconPos, Quaternion.identity ) as GameObject;
				// worldPositionStays is false, so vIconPos becomes a local offset inside this
				// canvas.
				uiIconGO.transform.SetParent( transform, false );
				Icon icon			= uiIconGO.AddComponent<Icon>();
				icon.Init( keys[i] );
				
				GameObject uiPoint	= Instantiate( Resources.Load("Buff_ins/UI/p_UI_result_Point"), vIconPos, Quaternion.identity ) as GameObject;
				uiPoint.transform.SetParent( transform, false );
				
				// The "current" label shows the stored point total of the unit whose key matches
				// this icon.
				string strPoint		= GameSettings.m_UnitData.Find( (GameSettings.UnitData unitData) => { return unitData.key == keys[i]; } ).point.ToString();
				string strDelta;

				// Every icon gets the same delta. Zero or more gets an explicit plus sign, so 0
				// becomes "+0" and -3 stays "-3".
				if( point >= 0 )	strDelta	= "+" + point.ToString();
				else				strDelta	= point.ToString();

				Utils.FindChild( uiPoint.transform, "current" ).GetComponent<Text>().text	= strPoint;
				Utils.FindChild( uiPoint.transform, "earn" ).GetComponent<Text>().text		= strDelta;
			}

			// 結果音声を再生(戦闘BGMはStaticで渡され、破棄されないため)
			Instantiate( Resources.Load<GameObject>( "Dorratec/Sound/SE_Result" ) );
		}

		public bool ClickedBack()
		{
			return ButtonMgr.Instance.Clicked(m_btnResultBack, "Next");
		}

		public bool ClickedLeave()
		{
			return ButtonMgr.Instance.Clicked(m_btnLeaveYes, "Next");
		}

		public void SetLeaveMessage( string str )
		{
			m_textLeaveMsg.text	= str;
		}

		Button	m_btnReady;
		Button	m_btnOption;
		Button	m_btnLeave;

		Window	m_LeaveWindow;
		Text	m_textLeaveMsg;
		Button	m_btnLeaveYes;
		Button	m_btnLeaveNo;

		GameObject	m_ResultUI;
		Text		m_textResult;
		Text		m_textResultTitle;
		Button		m_btnResultBack;
	}
}	// namespace Dorratec
