/*
 * Drives the on-screen status panels and ground markers for one Unit on the same GameObject. Awake
 * instantiates small, medium and large panel prefabs under the scene's Canvas_Unit and shows the
 * medium one. Start records original bar sizes and fixed texts. Each LateUpdate moves all three
 * panels to the unit's screen point and, when HP, SP, delay or spell index changed, rescales the
 * bars and rewrites the texts. SetLine rebuilds move or attack path segments, InitLine hides them,
 * SetTeam keeps a single team marker and SetPropertyMode picks the visible panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using KeyValue = System.Collections.Generic.KeyValuePair<string,System.Collections.Generic.List<INT3>>;
using UI = UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Dorratec
{
	public class UnitUI : MonoBehaviour
	{
		Unit m_Unit = null;
		List<GameObject> m_MoveLineList = new List<GameObject>();
		List<GameObject> m_AtkLineList = new List<GameObject>();
		GameObject m_rTeamMark = null;
		GameObject m_CharPropertyS = null;
		GameObject m_CharPropertyM = null;
		GameObject m_CharPropertyL = null;
		/// <summary>
		/// Starts at 0, so a first SetPropertyMode(0) would return early and toggle nothing; Awake
		/// passes 1.
		/// </summary>
		int m_nPropertyMode = 0;
		Vector2 m_vOriginalSizeS, m_vOriginalSizeM, m_vOriginalSizeL;
		/// <summary>
		/// Last values drawn, all starting at 0; LateUpdate redraws only when one of the unit's
		/// four values differs from these.
		/// </summary>
		int m_nHP = 0, m_nSP = 0, m_nDelay = 0, m_nSpell = 0;

		void Awake()
		{
			m_Unit = GetComponent<Unit>();
			m_CharPropertyS = Instantiate(Resources.Load("Buff_ins/UI/p_UI_battle_charProperty_S")) as GameObject;
			m_CharPropertyM = Instantiate(Resources.Load("Buff_ins/UI/p_UI_battle_charProperty_M")) as GameObject;
			m_CharPropertyL = Instantiate(Resources.Load("Buff_ins/UI/p_UI_battle_charProperty_L")) as GameObject;
			GameObject Canvas_Unit = GameObject.Find("Canvas_Unit");
			// Parented to the canvas rather than to this unit, which is why OnDestroy has to
			// destroy them explicitly.
			m_CharPropertyS.transform.SetParent(Canvas_Unit.transform);
			m_CharPropertyM.transform.SetParent(Canvas_Unit.transform);
			m_CharPropertyL.transform.SetParent(Canvas_Unit.transform);
			SetPropertyMode(1);
		}

		void Start()
		{
			// Runs after Awake has created the panels and before the first LateUpdate, which
			// scales bars from these sizes.
			m_vOriginalSizeS = m_CharPropertyS.transform.FindChild("HPBar").GetComponent<RectTransform>().sizeDelta;
			m_vOriginalSizeL = m_CharPropertyL.transform.FindChild("HPBar").GetComponent<RectTransform>().sizeDelta;
			m_CharPropertyL.transform.FindChild("charName").GetComponent<UI::Text>().text = m_Unit.NAME;
			m_CharPropertyL.transform.FindChild("MaxHP").GetComponent<UI::Text>().text = m_Unit.HP.ToString();
			m_CharPropertyL.transform.FindChild("MaxSP").GetComponent<UI::Text>().text = m_Unit.SP.ToString();
		}

		void OnDestroy()
		{
			Destroy(m_CharPropertyS);
			Destroy(m_CharPropertyM);
			Destroy(m_CharPropertyL);
		}

		void Update()
		{

		}

		void LateUpdate()
		{
			// LateUpdate runs after every Update in the frame, so the panels follow where the unit
			// ended up; the anchor is 1 unit above its transform.
			Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0, 1.0f, 0));
			m_CharPropertyS.transform.position = screenPos;
			m_CharPropertyM.transform.position = screenPos;
			m_CharPropertyL.transform.position = screenPos;

			if (m_nHP != m_Unit.GetHP() || m_nSP != m_Unit.GetSP() || m_nDelay != m_Unit.GetMoveDelay() || m_nSpell != m_Unit.GetUseSpellIndex())
			{
				m_nHP = m_Unit.GetHP();
				int maxHP = m_Unit.HP;
				// Bar width is original width × current / max, e.g. 30 of 120 HP draws a
				// quarter-width bar.
				float gaugeHP = (float)m_nHP / maxHP;
				m_nSP = m_Unit.GetSP();
				int maxSP = m_Unit.SP;
				float gaugeSP = (float)m_nSP / maxSP;
				m_nDelay = m_Unit.GetMoveDelay();
				m_nSpell = m_Unit.GetUseSpellIndex();

				m_CharPropertyS.transform.FindChild("HPBar").GetComponent<RectTransform>().sizeDelta = new Vector2(m_vOriginalSizeS.x * gaugeHP, m_vOriginalSizeS.y);
				m_CharPropertyS.transform.FindChild("SPBar").GetComponent<RectTransform>().sizeDelta = new Vector2(m_vOriginalSizeS.x * gaugeSP, m_vOriginalSizeS.y);
				m_CharPropertyL.transform.FindChild("HPBar").GetComponent<RectTransform>().sizeDelta = new Vector2(m_vOriginalSizeL.x * gaugeHP, m_vOriginalSizeL.y);
				m_CharPropertyL.transform.FindChild("SPBar").GetComponent<RectTransform>().sizeDelta = new Vector2(m_vOriginalSizeL.x * gaugeSP, m_vOriginalSizeL.y);

				string spellName = "待機";
				Spell spell = m_Unit.GetSpell(m_nSpell);
				if (spell)
				{
					spellName = spell.NAME;
				}
				UI::Text text = m_CharPropertyM.transform.FindChild("spellName").GetComponent<UI::Text>();
				text.text = spellName;
				RectTransform frame = m_CharPropertyM.transform.FindChild("_BG_main").GetComponent<RectTransform>();
				// Frame width grows with character count: font size 20 and "待機" (2 characters)
				// gives 20 × 2.5 = 50.
				frame.sizeDelta = new Vector2(text.fontSize * (spellName.Length + 0.5f), frame.sizeDelta.y);
				m_CharPropertyL.transform.FindChild("currentHP").GetComponent<UI::Text>().text = m_nHP.ToString();
				m_CharPropertyL.transform.FindChild("currentSP").GetComponent<UI::Text>().text = m_nSP.ToString();
				// The shown value is 5 minus the delay, e.g. delay 1 shows 4.
				m_CharPropertyL.transform.FindChild("Speed").GetComponent<UI::Text>().text = (5 - m_nDelay).ToString();
			}
		}

		/// <summary>
		/// Hides segments rather than destroying them, so they stay in the lists until the next
		/// SetLine replaces them.
		/// </summary>
		public void InitLine()
		{
			for (int i = 0; i < m_MoveLineList.Count; ++i)
			{
				m_MoveLineList[i].SetActive(false);
			}
			for (int j = 0; j < m_AtkLineList.Count; ++j)
			{
				m_AtkLineList[j].SetActive(false);
			}
		}

		public void SetTeam(int team, Vector3 pos)
		{
			string resName = string.Empty;
			switch(team)
			{
				case Team.ONE:
				resName = "TeamMark0";
				break;

				case Team.TWO:
				resName = "TeamMark1";
				break;
			}

			// A new marker is made when there is none or the current one's name lacks the wanted
			// resource name. The old one is destroyed.
			if (m_rTeamMark != null && !m_rTeamMark.name.Contains(resName) || m_rTeamMark == null)
			{
				if (m_rTeamMark != null) Destroy(m_rTeamMark);
				// Instances are named like "TeamMark0(Clone)", which is why the check above uses
				// Contains rather than equality.
				m_rTeamMark = Instantiate(Resources.Load("Dorratec/" + resName)) as GameObject;
				m_rTeamMark.transform.parent = transform;
			}

			if (m_rTeamMark != null) 
			{
				m_rTeamMark.transform.position = pos;
				m_rTeamMark.transform.rotation = Quaternion.identity;
			}
		}

		public void SetLine(int type, List<INT3> pos)
		{
			// After the switch this is the member list itself, so the Destroy, Clear and Add calls
			// below change m_MoveLineList or m_AtkLineList directly.
			List<GameObject> lineList = new List<GameObject>();
			string resName = string.Empty;
			switch (type)
			{
				case Line.MOVE:
					lineList = m_MoveLineList;
					resName = "LineMove";
					break;

				case Line.ATK:
					lineList = m_AtkLineList;
					resName = "LineAtk";
					break;
			}

			for (int i = 0; i < lineList.Count; ++i ) 
			{
				Destroy(lineList[i]);
			}
			lineList.Clear();
			for (int i = 0; i < pos.Count - 1; ++i )						//座標分OBJ生成　参照する座標が無かったら生成枚数0
			{
				GameObject line = Instantiate(Resources.Load("Dorratec/" + resName)) as GameObject;	//つくる
				line.transform.parent = transform;						//ゲーム本体を親に持たす
				lineList.Add(line);										//リストに登録
			}

			// n points make n − 1 segments; with fewer than 2 there is nothing to place.
			if (pos.Count < 2) 
			{
				return;
			}
			for (int i = 0; i < pos.Count - 1; ++i )
			{
				INT3 current = pos[i];
				INT3 next = pos[i + 1];

				Vector3 currentPos = Utils.IndexToGroundPosition(current);//一座標分現在地からのベクトルを算出
				Vector3 nextPos = Utils.IndexToGroundPosition(next);	//一座標先のベクトルを算出
				lineList[i].transform.position = currentPos;					//現在地に
				lineList[i].transform.LookAt(nextPos);						//目標地点を
				float lineDistance = Vector3.Distance( nextPos, currentPos);		// 方向ベクトルからベクトルの長さを取得
				// Y and Z scale become the distance: two points 2 apart give scale (1, 2, 2).
				lineList[i].transform.localScale = new Vector3(1F, lineDistance, lineDistance);	//ベクトルの長さのスケールにする
			}
		}

		/// <summary>
		/// Applies the layer to every current segment and to the team marker if one exists.
		/// </summary>
		public void SetRenderLayer(string name)
		{
			m_MoveLineList.ForEach(obj => Utils.SetRenderLayer(obj.transform, name));
			m_AtkLineList.ForEach(obj => Utils.SetRenderLayer(obj.transform, name));
			if (m_rTeamMark) Utils.SetRenderLayer(m_rTeamMark.transform, name);
		}

		/// <summary>
		/// Modes 0, 1 and 2 show only the S, M or L panel; any other value hides all three.
		/// </summary>
		public void SetPropertyMode(int mode)
		{
			if (m_nPropertyMode == mode) return;
			m_nPropertyMode = mode;
			
			m_CharPropertyS.SetActive(false);
			m_CharPropertyM.SetActive(false);
			m_CharPropertyL.SetActive(false);
			switch (mode)
			{
				case 0:
				m_CharPropertyS.SetActive(true);
				break;

				case 1:
				m_CharPropertyM.SetActive(true);
				break;

				case 2:
				m_CharPropertyL.SetActive(true);
				break;
			}
		}
	}
}
