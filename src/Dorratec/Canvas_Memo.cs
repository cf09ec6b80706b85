/*
 * Creates a tooltip panel from a resource in Awake and moves it to the mouse every frame, clamped
 * so it stays on screen. SetText fills its five labels.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dorratec
{
	public class Canvas_Memo : MonoBehaviour
	{
		void Awake()
		{
			m_Memo			= Instantiate( Resources.Load( "Buff_ins/UI/p_UI_battle_memo" ) ) as GameObject;
			m_Memo.transform.SetParent( transform );
		}

		void Start()
		{
		}

		void Update()
		{
			Vector3 vPos	= Input.mousePosition;
			Vector2 vSize	= m_Memo.GetComponent<RectTransform>().sizeDelta;

			// Keeps x in [0, width - panel width] and y in [panel height, height]. On a
			// 1920-pixel-wide screen, a 300-wide panel stops at x = 1620.
			vPos.x 			= Mathf.Clamp( vPos.x, 0, Screen.width - vSize.x );
			vPos.y 			= Mathf.Clamp( vPos.y, vSize.y, Screen.height );

			m_Memo.transform.position		= vPos;
		}

		public void SetText( string name, string memo, string damage, string speed, string sp )
		{
			m_Memo.transform.FindChild("spellName").GetComponent<Text>().text		= name;		// 名称
			m_Memo.transform.FindChild("memo").GetComponent<Text>().text			= memo;		// かっこ書き
			m_Memo.transform.FindChild("semicol_damage").GetComponent<Text>().text	= damage;	// ダメージ
			m_Memo.transform.FindChild("semicol_speed").GetComponent<Text>().text	= speed;	// スピード
			m_Memo.transform.FindChild("semicol_sp").GetComponent<Text>().text		= sp;		// SP
		}

		GameObject	m_Memo;
	}
}	// namespace Dorratec
