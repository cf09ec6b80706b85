/*
 * Shows the player's record. Awake wraps the first child in a Window. Start looks up the labels
 * and creates one clickable icon per unit in the history panel. Open fills the overall totals and
 * shows the details of the current icon's unit, and Update swaps in another unit's details when
 * its icon is clicked. Set uses references looked up in Start, so Open relies on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Dorratec
{
	public class Canvas_Score : MonoBehaviour
	{
		void Awake()
		{
			m_Window			= transform.GetChild(0).gameObject.AddComponent<Window>();
		}

		void Start()
		{
			m_textTotalGame		= Utils.FindChild(transform, "text_numOGame").GetComponent<Text>();
			m_textTotalWin		= Utils.FindChild(transform, "text_numOWin").GetComponent<Text>();
			m_textTotalLose		= Utils.FindChild(transform, "text_numOLose").GetComponent<Text>();
			m_textTotalDraw		= Utils.FindChild(transform, "text_numODrow").GetComponent<Text>();
			m_textTotalWinPer	= Utils.FindChild(transform, "text_winRate").GetComponent<Text>();
			m_textCharName		= Utils.FindChild(transform, "text_pickedCharName").GetComponent<Text>();
			m_rawImageCharIcon	= Utils.FindChild(transform, "rawImage_PickedIcon").GetComponent<RawImage>();
			m_textCharUpGrade	= Utils.FindChild(transform, "text_upgrade").GetComponent<Text>();
			m_textCharGame		= Utils.FindChild(transform, "text_char_numOGame").GetComponent<Text>();
			m_textCharWin		= Utils.FindChild(transform, "text_char_numOWin").GetComponent<Text>();
			m_textCharLose		= Utils.FindChild(transform, "text_char_numOLose").GetComponent<Text>();
			m_textCharDraw		= Utils.FindChild(transform, "text_char_numODrow").GetComponent<Text>();
			m_textCharDead		= Utils.FindChild(transform, "text_char_numOdead").GetComponent<Text>();
			m_textCharPoint		= Utils.FindChild(transform, "text_char_numOPoint").GetComponent<Text>();
			m_textCharWinPer	= Utils.FindChild(transform, "text_char_winRate").GetComponent<Text>();
			m_btnBack			= Utils.FindChild(transform, "backButton").GetComponent<Button>();

			// 顔ボタン生成(キャラ選択は勧めていないので、そのまま拝借)
			for( int i = 0; i < GameSettings.m_UnitData.Count; i++ )
			{
				GameSettings.UnitData data	= GameSettings.m_UnitData[i];

				// Icons are 40 units apart, starting at x = -39: unit 0 at -39, unit 1 at 1, unit
				// 2 at 41.
				Vector3 vPos	= new Vector3( i * 40 - 39, 114, 0 );
				GameObject ui	= Instantiate( Resources.Load("Buff_ins/UI/p_UI_Icon"), vPos, Quaternion.identity ) as GameObject;
				ui.transform.SetParent( Utils.FindChild(transform, "p_UI_history").transform, false );
				Icon icon		= ui.AddComponent<Icon>();
				icon.Init( data.key );
				m_Icons.Add(icon);
			}
		}

		void Update()
		{
			if( Singleton<SceneMgr>.Instance.IsLoading() || m_Window.IsClosed() )
				return;

			// Each clicked icon calls Set in list order, so the last clicked icon in the list
			// decides what is shown.
			m_Icons.ForEach( (Icon icon) =>
			{
				if( icon.IsClicked() )
					Set( icon.GetKey() );
			});
	
			if(ButtonMgr.Instance.Clicked( m_btnBack, "Prev" ))
			{
				m_Window.Close();
			}
		}

		// アイコンを差し替える
		void Set( string key )
		{
			GameSettings.UnitData data	= GameSettings.m_UnitData.Find( (GameSettings.UnitData obj) => { return obj.key == key; } );
			if( data != null )
			{
				m_textCharName.text			= data.GetName();
				m_rawImageCharIcon.texture	= data.GetIconTexture();

				// A rank at or past the end of the table has no next threshold, so "max rank" text
				// is shown instead of progress.
				if( data.GetRank() >= Constants.nIconRankUpTable.Length )
				{
					m_textCharUpGrade.text	= "最大ランク";
				}
				else
				{
					// Subtracts the thresholds of every rank already passed. With a table of [10,
					// 20, 30], 25 points and rank 1, the needed value is 20 and the current value
					// is 25 - 10 = 15, so the label shows "15/20".
					int nMaxPoint	= Constants.nIconRankUpTable[data.GetRank()];		// 現在のレベルに必要なポイント
					int nNowPoint	= data.point;										// 現在のポイント
					for( int i = 0; i < data.GetRank(); i++ )
						nNowPoint	-= Constants.nIconRankUpTable[i];					// 現在のランクアップに必要なポイント
					m_textCharUpGrade.text	= nNowPoint + "/" + nMaxPoint;											// 現在のポイント/ランクアップに必要なポイント
				}

				m_textCharGame.text	= data.join.ToString();
				m_textCharWin.text	= data.win.ToString();
				m_textCharLose.text	= data.lose.ToString();
				m_textCharDraw.text	= data.draw.ToString();
				m_textCharDead.text	= data.dead.ToString();
				m_textCharPoint.text= data.point.ToString();

				// The win rate is 100 when there are no losses or draws, zero games included.
				// Otherwise it is 100 * win / (win + lose + draw), so 3 wins and 1 loss give 75.
				// The float is printed without a format, so 2 of 3 shows many decimals.
				float	fPer		= 100.0f;
				if( data.lose + data.draw != 0 )
					fPer			= 100.0f * data.win / (data.win + data.lose + data.draw);
				m_textCharWinPer.text	= fPer.ToString();
			}
		}

		// 開くとき
		public void Open()
		{
			// 戦績
			m_textTotalGame.text	= GameSettings.nTotalGame.ToString();
			m_textTotalWin.text		= GameSettings.nTotalWin.ToString();
			m_textTotalLose.text	= GameSettings.nTotalLose.ToString();
			m_textTotalDraw.text	= GameSettings.nTotalDraw.ToString();
			float	fPerTotal		= 100.0f;
			// Same win-rate rule as Set, applied to the overall totals.
			if( GameSettings.nTotalLose + GameSettings.nTotalDraw != 0 )
				fPerTotal			= 100.0f * GameSettings.nTotalWin / (GameSettings.nTotalWin + GameSettings.nTotalLose + GameSettings.nTotalDraw);
			m_textTotalWinPer.text	= fPerTotal.ToString();

			// デフォルトのアイコンで初期化
			Set(GameSettings.strIcon);
			m_Window.Open();
		}
		public bool IsClosed()
		{
			return m_Window.IsClosed();
		}

		Window			m_Window;

		// 参照
		Text			m_textTotalGame;
		Text			m_textTotalWin;
		Text			m_textTotalLose;
		Text			m_textTotalDraw;
		Text			m_textTotalWinPer;
		Text			m_textCharName;
		RawImage		m_rawImageCharIcon;
		Text			m_textCharUpGrade;
		Text			m_textCharGame;
		Text			m_textCharWin;
		Text			m_textCharLose;
		Text			m_textCharDraw;
		Text			m_textCharDead;
		Text			m_textCharPoint;
		Text			m_textCharWinPer;
		Button			m_btnBack;

		// ゲーム内部で使う
		List<Icon>		m_Icons	= new List<Icon>();
	}
}	// namespace Dorratec
