/*
 * Runs one grid-based unit: Awake builds its model, collider, spells and dust/splash effects from
 * resources keyed by the last three characters of the object name. The public step methods (Init,
 * SetActData, StartMoveStep/EndMoveStep, StartChant/StartAttack, StartKB, AddDamage/ApplyDamage)
 * change m_eState and the plan fields, and Update reads them each frame to move, drop and turn the
 * transform. The grid cell is kept in m_n3Index, and planned moves and the attack target are
 * stored as offsets from the previous cell. Special states are child objects found by name, and
 * "Stop" without "TheWorld" freezes actions, animations and SP gain.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Dorratec
{
public class Unit : MonoBehaviour {
	
	/// <summary>
	/// Update moves the transform only in MOVE and KB; STAND and ATTACK leave position to gravity
	/// alone.
	/// </summary>
	enum enumState {
		STAND,
		MOVE,
		KB,
		ATTACK,
	}
	
	/// <summary>
	/// Downward acceleration in units per second squared, added to m_vVelocity.y each frame and
	/// also used for the jump speed in StartMoveStep.
	/// </summary>
	private const float m_fGravity = 39.2f;
	
	private const string m_strAnimStand = "st00";
	private const string m_strAnimMove  = "mv00";
	private const string m_strAnimKB    = "dm00";
	private const string m_strAnimDamage = "dm00";

	//================================================================================
	// 初期値
	//================================================================================

	public string NAME = string.Empty;
	/// <summary>
	/// Inspector values, clamped in OnValidate; Init and Awake copy them into the m_n fields, and
	/// SetHP/SetSP use HP and SP as upper bounds.
	/// </summary>
	public int MOBILITY = 2;
	public int MOVE_DELAY = 2;
	public int HP = 100;
	public int SP = 100;
	/// <summary>
	/// Added to the height after the ground snap each frame, so it raises the model without
	/// changing the cell.
	/// </summary>
	public float SUKIMA_OFFSET;

	GameObject m_ModelObj;

	UnitUI m_UI;

	ParticleEmitter m_DustEmitter;
	ParticleSystem m_SplashEmitter;
	
	Vector3 m_vVelocity = Vector3.zero;
	
	int m_nTeam;
	int m_nMobility;
	int m_nMoveDelay;
	int m_nHP;
	int m_nSP;
	int m_nMovedCount;

	bool m_bKBFlag;

	/// <summary>
	/// Current grid cell; it changes only in EndMoveStep and SetIndex, so during a MOVE step it
	/// still holds the cell being left.
	/// </summary>
	INT3 m_n3Index = new INT3();
	
	List<Spell> m_Spells = new List<Spell>();

	/// <summary>
	/// Attack offset from the last planned move cell; GetGlobalAttackIndex adds it to the current
	/// cell, so it gives the planned target once every step has been taken.
	/// </summary>
	INT3 m_n3LocalAtk = new INT3();
	INT3 m_n3NextLocalMove = new INT3();
	/// <summary>
	/// Each entry is the step from the previous cell, not an absolute cell.
	/// </summary>
	List<INT3> m_n3LocalMove = new List<INT3>();

	/// <summary>
	/// -1 means no spell this turn; GetSpell returns null for it.
	/// </summary>
	int m_nUseSpell = -1;
	
	/// <summary>
	/// True when no movement is pending, either because the plan stays put or because EndMove has
	/// run.
	/// </summary>
	bool m_bMoved = true;

	INT3 m_n3KBIndex = new INT3();
	
	Stage m_rStage;
	
	bool  m_bStartedKB;
	
	/// <summary>
	/// These three start true so a unit with no planned spell reports its attack phases as already
	/// done.
	/// </summary>
	bool  m_bStartedChant = true;
	float m_fChantTime;
	
	bool  m_bStartedAttack = true;
	bool  m_bAttacked = true;
	
	bool  m_bTeleporting;

	int   m_nTotalDamage;
	/// <summary>
	/// Position at the end of the previous frame; Update compares it with the current position to
	/// decide whether the unit is moving and should raise dust.
	/// </summary>
	Vector3 m_vPrePos = Vector3.zero;
	
	Vector3 m_vLookTo = Vector3.zero;

	INT3 m_n3BeforeMoveIndex = new INT3();

	string m_strKey;

	Material m_FaceMaterial;
	Shader   m_OriginalFaceShader;

	List<Material> m_BodyMaterials = new List<Material>();
	List<Shader>   m_OriginalBodyShaders = new List<Shader>();

	bool m_bReadyToRun;
	
	enumState m_eState;
	
	void OnValidate()
	{
		// Keeps editor values in range: MOVE_DELAY 1 to 3, HP at least 1 and SP never negative.
		MOBILITY = Mathf.Clamp(MOBILITY, 0, Constants.nMaxMobility);
		MOVE_DELAY = Mathf.Clamp(MOVE_DELAY, 1, 3);
		HP = Mathf.Max(HP, 1);
		SP = Mathf.Max(SP, 0);
	}
	
	void Awake ()
	{
		name = Utils.DeleteCloneString(name);
		// The three-character id picks every resource path below, so the name must end in it, e.g.
		// "Unit_rml" gives "rml".
		string id = name.Substring(name.Length - 3);

		var path = "Buff_ins/char/" + id + "/P_char_" + id;
		var obj = Utils.InstantiateGameObject(path);
		obj.transform.parent = transform;

		m_ModelObj = obj.transform.FindChild(id).gameObject;

		var face = Utils.FindChild(m_ModelObj.transform, id + ":" + id + "0n");
		m_FaceMaterial = face.gameObject.renderer.material;
		m_OriginalFaceShader = face.gameObject.renderer.material.shader;

		var grp = Utils.FindChild(m_ModelObj.transform, id + ":ModelGrp");
		if (grp)
		{
			for (int i = 0; i < grp.childCount; i++)
			{
				m_BodyMaterials.Add(grp.GetChild(i).renderer.material);
				m_OriginalBodyShaders.Add(grp.GetChild(i).renderer.material.shader);
			}
		}

		m_UI = GetComponent<UnitUI>();

		var col = gameObject.AddComponent<CapsuleCollider>();
		col.radius = 0.1f;
		col.height = 0.8f;
		// Centering at half height puts the capsule's bottom at the unit's origin.
		col.center = new Vector3(0, col.height * 0.5f, 0);

		// Loads Spell_<id>0 to Spell_<id>8 and stops at the first missing one, so a spell's list
		// index equals its digit.
		for (int i = 0; i < 9; i++)
		{
			var prefab = Resources.Load("Dorratec/Spell/Spell_" + id + i.ToString());
			if (null == prefab)
				break;

			var spell = (Instantiate(prefab) as GameObject).GetComponent<Spell>();
			spell.transform.parent = transform;
			m_Spells.Add(spell);
		}
		
		var dustObj = Utils.InstantiateGameObject("Buff_ins/effect/char/com/mv00/P_efc_com_mv00_dust");
		dustObj.transform.parent = transform;
		
		m_DustEmitter = dustObj.transform.GetChild(0).particleEmitter;
		m_DustEmitter.emit = false;

		var splashObj = Utils.InstantiateGameObject("Dorratec/MoveSplash");
		splashObj.transform.parent = transform;

		m_SplashEmitter = splashObj.transform.GetChild(0).particleSystem;
		m_SplashEmitter.enableEmission = false;

		m_vPrePos = transform.position;
		
		m_nHP = HP;
		// SP starts at zero and is built up by Init, ApplyDamage and spells.
		m_nSP = 0;
	}
	
	void Start()
	{
		// Without a "Stage" object, Update skips gravity, ground snap, turning and dust.
		var stage = GameObject.Find("Stage");
		if (stage)
			m_rStage = stage.GetComponent<Stage>();
	}
	
	public void Init() {
		// SetActData sets m_bReadyToRun, so it must come before the reset to false below.
		SetActData(new List<INT3>(), -1, new INT3());
		m_eState = enumState.STAND;
		m_nMobility = MOBILITY;
		m_nMovedCount = 0;
		m_nMoveDelay = MOVE_DELAY;
		m_bReadyToRun = false;

		// Each Init grants 10 SP unless the unit is stopped; SetSP caps it at SP.
		if (!IsStop())
			SetSP(GetSP() + 10);
	}

	public bool IsStop()
	{
		return GetSpecialState("Stop") && !GetSpecialState("TheWorld");
	}

	// Update is called once per frame
	void Update ()
	{
		switch (m_eState) {
		case enumState.STAND:
			break;
			
		case enumState.MOVE:
		{
			var from = Utils.IndexToGroundPosition(m_n3Index);
			var to   = Utils.IndexToGroundPosition(GetNextGlobalMoveIndex());
			to.y = 0; from.y = 0;
			var d = (to - from).normalized;
			// Moves horizontally at 1/fMoveTime units per second; height comes from gravity and
			// the ground snap below.
			transform.position += d * Utils.GetDeltaTime() / Constants.fMoveTime;
			m_vLookTo = to;
			break;
		}
			
		case enumState.KB:
			var kbPos = Utils.IndexToGroundPosition(m_n3KBIndex);
			// Eases a tenth of the remaining gap per 0.01 s toward the knockback cell.
			transform.position = Vector3.Lerp(transform.position, kbPos, 10.0f * Utils.GetDeltaTime());
			break;
			
		case enumState.ATTACK:
			break;
		}

		if (m_rStage)
		{
			// Euler integration: velocity gains gravity, then position gains velocity, and landing
			// below the stage height snaps to it and zeroes vertical speed.
			m_vVelocity.y += -m_fGravity * Utils.GetDeltaTime();

			var p = transform.position;
			p += m_vVelocity * Utils.GetDeltaTime();

			var h = m_rStage.GetHeight(p);

			if (m_bTeleporting)
				h -= 1;

			if (p.y < h)
			{
				m_vVelocity.y = 0;
				p.y = h;
			}

			p.y += SUKIMA_OFFSET;

			transform.position = p;

			if (!IsStop())
			{
				// Turns from the cell centre, not the transform, toward m_vLookTo, at a rate of 10
				// times the frame time.
				var from = Utils.IndexToGroundPosition(GetIndex());
				var to   = m_vLookTo;
				to.y = 0; from.y = 0;
				var d = (to - from).normalized;

				if (d != Vector3.zero)
					transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(d), 10.0f * Utils.GetDeltaTime());
			}

			// Dust only while grounded and moving since the last frame, with splash added on water
			// cells.
			if (p.y <= h && m_vPrePos != transform.position)
			{
				m_DustEmitter.emit = true;
				if (m_rStage.IsWater(GetIndex()))
					m_SplashEmitter.enableEmission = true;
			}
			else
			{
				m_DustEmitter.emit = false;
				m_SplashEmitter.enableEmission = false;
			}
		}

		if (IsStop())
		{
			foreach (AnimationState s in m_ModelObj.animation)
			{
				s.speed = 0;
			}
		}
		else
		{
			foreach (AnimationState s in m_ModelObj.animation)
			{
				s.speed = 1;
			}
		}
		
		// UI
		{
			int teamIndex = Team.ONE;
			// Team.ONE marks the local player's side, so the UI colours by relation to the viewer
			// rather than by team number.
			if (Global.nPlayerNo != m_nTeam) teamIndex = Team.TWO;
			var p = Utils.IndexToPosition(GetIndex());
			if (m_rStage) p.y = m_rStage.GetHeight(p);
			m_UI.SetTeam(teamIndex, p);
		}

		if (GetSpecialState("Stop"))
		{
			m_UI.SetRenderLayer("TheWorld");
		}
		else
		{
			m_UI.SetRenderLayer("Default");
		}
	}

	void LateUpdate()
	{
		m_vPrePos = transform.position;
		
		// Runs every frame; StartChant resets it and IsEndChant checks it against one second.
		m_fChantTime += Utils.GetDeltaTime();
	}

	#region Action

	/// <summary>
	/// Turns absolute cells into step offsets. Example: at (0,0,0) with moves [(1,0,0),(2,0,0)] and
	/// attack (3,0,0), the local moves become [(1,0,0),(1,0,0)] and the local attack becomes
	/// (1,0,0). The caller's list is cleared or truncated in place.
	/// </summary>
	public void SetActData(List<INT3> globalMove, int spellNo, INT3 globalAtk)
	{
		if (IsStop())
		{
			globalMove.Clear();
			spellNo = -1;
			globalAtk = GetIndex();
		}
		
		m_nMoveDelay = MOVE_DELAY;
		
		if (globalMove.Count > GetMobility())
			globalMove.RemoveRange(GetMobility(), globalMove.Count - GetMobility());
			
		m_n3LocalMove = new List<INT3>(globalMove);

		m_bMoved = true;
		for (int i = 0; i < globalMove.Count; i++)
		{
			// The plan counts as no move when it is empty or every entry equals the current cell,
			// and then the move delay is zero.
			if (globalMove[i] != m_n3Index)
				m_bMoved = false;
		}
		if (m_bMoved)
			m_nMoveDelay = 0;
			
		if (m_n3LocalMove.Count > 0)
		{
			m_n3LocalMove[0] -= m_n3Index;
			for (int i = 1; i < m_n3LocalMove.Count; i++)
				m_n3LocalMove[i] -= globalMove[i - 1];
		}
		
		m_nUseSpell = spellNo;
		if (m_nUseSpell != -1)
		{
			if (globalMove.Count > 0)
				m_n3LocalAtk  = globalAtk - globalMove[globalMove.Count - 1];
			else
				m_n3LocalAtk = globalAtk - m_n3Index;
			m_bStartedChant = false;
			m_bStartedAttack = false;
			m_bAttacked = false;
		}
		else
		{
			m_bStartedChant = true;
			m_bStartedAttack = true;
			m_bAttacked = true;
		}

		m_bReadyToRun = true;
		
		// Arrows are drawn only for the local player's units; the attack arrow starts at the last
		// move cell.
		if (GetTeam() == Global.nPlayerNo)
		{
			List<INT3> n3ArrowList = new List<INT3>();
			n3ArrowList.Add(m_n3Index);
			n3ArrowList.AddRange(globalMove);

			m_UI.SetLine(Line.MOVE, n3ArrowList);

			List<INT3> n3AttackArrowList = new List<INT3>();
			n3AttackArrowList.Add(n3ArrowList[n3ArrowList.Count - 1]);
			if (m_nUseSpell != -1)
				n3AttackArrowList.Add(globalAtk);
			m_UI.SetLine(Line.ATK, n3AttackArrowList);
		}
	}
	
	public void StartMoveStep()
	{
		if (GetSpecialState("Web"))
		{
			EndMove();
			return;
		}

		if (name == "Unit_rml" && m_rStage.IsWater(GetIndex()))
		{
			EndMove();
			return;
		}

		// Requires m_nMovedCount < the plan length. The stored step keeps its x and z, but y is
		// recomputed from the stage top so the unit follows the terrain.
		m_n3NextLocalMove = m_n3LocalMove[m_nMovedCount];
		var topInd = m_rStage.GetTopIndex(m_n3Index + m_n3LocalMove[m_nMovedCount]);
		m_n3NextLocalMove.y = topInd.y - m_n3Index.y;
		
		if (m_n3NextLocalMove.y > 0)
		{
			float jumpPower = 1.2f;
			// v = sqrt(2·g·h) with h = 1.2 rises 1.2 units: sqrt(2·39.2·1.2) ≈ 9.70.
			m_vVelocity.y = Mathf.Sqrt(2 * Mathf.Abs(m_fGravity) * jumpPower);
		}
		
		if (GetNextLocalMoveIndex() == new INT3())
			m_ModelObj.animation.CrossFade(m_strAnimStand, 0.1f);
		else
			m_ModelObj.animation.CrossFade(m_strAnimMove, 0.1f);

		m_eState = enumState.MOVE;
		
		m_bKBFlag = false;
		m_bStartedKB = false;

		m_n3BeforeMoveIndex = GetIndex();
	}

	public void SetKBFlag()
	{
		m_bKBFlag = true;
	}
	
	public void StartKB(INT3 pos)
	{
		m_bStartedKB = true;
		
		m_eState = enumState.KB;
		m_n3KBIndex = pos;

		m_ModelObj.animation.Play(m_strAnimKB);
	}
	
	public void EndMoveStep()
	{
		m_eState = enumState.STAND;

		// A knockback flagged during the step cancels it, so the cell stays where it was.
		if (m_bKBFlag)
			m_n3NextLocalMove = new INT3();

		m_n3Index += m_n3NextLocalMove;
		transform.position = Utils.IndexToGroundPosition(m_n3Index);

		m_nMovedCount++;
		
		if (GetMovedCount() >= m_n3LocalMove.Count)
		{
			EndMove();
		}

		var from = m_n3BeforeMoveIndex;
		var to   = GetIndex();

		// Stepping up to a higher cell ends the rest of the move.
		if (from.y < to.y)
		{
			EndMove();
		}

		if (!m_rStage.IsWater(from) && m_rStage.IsWater(to))
		{
			Instantiate(Resources.Load("Dorratec/FallSplash"), Utils.IndexToGroundPosition(GetIndex()), Quaternion.identity);
		}
	}
	
	public void StopMove()
	{
		// Does nothing if no step has been taken yet.
		if (m_nMovedCount != 0)
		{
			EndMove();
		}
	}

	public void EndMove()
	{
		m_eState = enumState.STAND;
		m_bMoved = true;
		m_n3NextLocalMove = new INT3();

		m_ModelObj.animation.CrossFade(m_strAnimStand, 0.2f);
	}

	public void StartChant()
	{
		// A sealed unit skips its attack, and EndAttack marks every phase done.
		if (GetSpecialState("Seal"))
		{
			EndAttack();
			return;
		}

		var spell = GetSpell(m_nUseSpell);
		if (spell)
			spell.StartChant();

		m_fChantTime = 0;
		m_bStartedChant = true;
		m_vLookTo = Utils.IndexToPosition(GetGlobalAttackIndex());

		// Chant clips are named "at<spell>0"; AnimationCrossFade skips missing clips.
		AnimationCrossFade(m_ModelObj.animation, "at" + m_nUseSpell.ToString() + "0", 0.2f);
	}

	public void StartAttack(List<INT3> translatedAttackRange, List<INT3> shotEnds, List<INT3> hitWalls)
	{
		if (GetSpecialState("Seal"))
		{
			EndAttack();
			return;
		}
		
		var spell = GetSpell(m_nUseSpell);
		if (spell)
		{
			if (GetSP() < spell.GetCost())
			{
				AnimationCrossFade(m_ModelObj.animation, m_strAnimStand, 0.5f);
				EndAttack();
				return;
			}
			
			spell.EndChant();
			SetSP(GetSP() - spell.COST);
			
			// When an enemy is camouflaged, the spell effect is not shown to the local player, but
			// SP is still spent.
			bool optCamo = GetSpecialState("Camouflage") && GetTeam() != Global.nPlayerNo;
			if (!optCamo)
				spell.Play(translatedAttackRange, shotEnds, hitWalls);
		}

		m_bStartedAttack = true;
		
		m_eState = enumState.ATTACK;

		// Faces the target at once instead of through the gradual turn in Update.
		var look = (GetGlobalAttackIndex() - GetIndex()).ToVector();
		look.y = 0;
		if (look != Vector3.zero)
			SetRotation(Quaternion.LookRotation(look));

		AnimationPlay(m_ModelObj.animation,       "at" + m_nUseSpell.ToString() + "1");
		AnimationCrossFadeQueued(m_ModelObj.animation, m_strAnimStand, 0.2f);
	}

	public void EndAttack() {
		m_bStartedChant = true;
		m_bStartedAttack = true;
		m_bAttacked = true;
		
		m_eState = enumState.STAND;
		
		var spell = GetSpell(m_nUseSpell);
		if (spell)
			spell.EndChant();
	}

	public void Stand()
	{
		m_eState = enumState.STAND;
	}

	public void AddDamage(int damage, INT3 look)
	{
		// Under Kekkai the hit is only shown as GUARD and not queued.
		if (GetSpecialState("Kekkai"))
		{
			DamageUI.Instance.Add("GUARD", GetPosition() + new Vector3(0, 1, 0), Color.white);
			return;
		}

		// Hits add up until ApplyDamage; a negative amount is healing and shows as "+n".
		m_nTotalDamage += damage;
		m_vLookTo = Utils.IndexToPosition(look);

		if (damage > 0)
			DamageUI.Instance.Add(damage.ToString(), GetPosition() + new Vector3(0, 1, 0), Color.red);
			
		if (damage < 0)
			DamageUI.Instance.Add("+" + (damage * -1).ToString(), GetPosition() + new Vector3(0, 1, 0), Color.green);
	}

	public void ApplyDamage()
	{
		if (GetSpecialState("Kekkai"))
		{
			m_nTotalDamage = 0;
			return;
		}
		
		// HP stays between 0 and HP, so a heal cannot exceed the maximum.
		m_nHP = Mathf.Clamp(m_nHP - m_nTotalDamage, 0, HP);
	
		// The hit animation plays only when standing, and it does not return to standing at zero
		// HP.
		if (m_nTotalDamage > 0 && m_eState == enumState.STAND)
		{
			if (m_nHP == 0)
			{
				m_ModelObj.animation.CrossFade(m_strAnimDamage, 0.1f);
			}
			else
			{
				m_ModelObj.animation.CrossFade(m_strAnimDamage, 0.1f);
				m_ModelObj.animation.CrossFadeQueued(m_strAnimStand, 0.1f);
			}
		}

		// SP gains half the net damage, rounded down: 25 gives 12. A net heal of -25 gives -13,
		// lowering SP down to 0 at least.
		SetSP(GetSP() + Mathf.FloorToInt(m_nTotalDamage * 0.5f));
		
		m_nTotalDamage = 0;
	}

	public void StartSukima()
	{
		animation.Play("DorratecSukimaOffset");
	}

	public void SetPosition(Vector3 v)
	{
		transform.position = v;
		m_vVelocity = Vector3.zero;
	}
	
	public void SetRotation(Quaternion qt)
	{
		transform.rotation = qt;
		// Pointing m_vLookTo one unit ahead makes the turning in Update keep this facing.
		m_vLookTo = transform.position + transform.forward;
	}
	
	public void SetHP(int n)
	{
		m_nHP = Mathf.Clamp(n, 0, HP);
	}

	public void SetSP(int n)
	{
		m_nSP = Mathf.Clamp(n, 0, SP);
	}

	/// <summary>
	/// These helpers do nothing when the clip is missing, since not every model has every clip.
	/// </summary>
	void AnimationPlay(Animation anim, string name)
	{
		if (anim.GetClip(name))
			anim.Play(name);
	}

	void AnimationPlayQueued(Animation anim, string name)
	{
		if (anim.GetClip(name))
			anim.PlayQueued(name);
	}

	void AnimationCrossFade(Animation anim, string name, float t)
	{
		if (anim.GetClip(name))
			anim.CrossFade(name, t);
	}

	void AnimationCrossFadeQueued(Animation anim, string name, float t)
	{
		if (anim.GetClip(name))
			anim.CrossFadeQueued(name, t);
	}
	#endregion

	#region Get&Set

	public void SetIndex(INT3 index)
	{
		m_n3Index = index;
	}

	public void SetTeam(int n)
	{
		m_nTeam = n;
	}
	
	public int GetTeam()
	{
		return m_nTeam;
	}

	public Vector3 GetPosition()
	{
		return transform.position;
	}
	
	public Quaternion GetRotation()
	{
		return transform.rotation;
	}

	public INT3 GetIndex()
	{
		return m_n3Index;
	}

	public int GetHP()
	{
		return m_nHP;
	}

	public int GetSP()
	{
		return m_nSP;
	}

	public int GetMobility()
	{
		return m_nMobility;
	}

	public int  GetMoveDelay()
	{
		return m_nMoveDelay;
	}

	public List<INT3> GetLocalMoveList()
	{
		return m_n3LocalMove;
	}

	/// <summary>
	/// Adds the offsets to the current cell: at (0,0,0) with [(1,0,0),(1,0,0)] it gives
	/// [(1,0,0),(2,0,0)].
	/// </summary>
	public List<INT3> GetGlobalMoveList()
	{
		List<INT3> l = new List<INT3>();

		var pos = GetIndex();
		for (int i = 0; i < m_n3LocalMove.Count; i++)
		{
			l.Add(pos += m_n3LocalMove[i]);
		}

		return l;
	}

	public INT3 GetNextLocalMoveIndex()
	{
		return m_n3NextLocalMove;
	}

	public INT3 GetNextGlobalMoveIndex()
	{
		return m_n3Index + m_n3NextLocalMove;
	}

	public INT3 GetLocalAttackIndex()
	{
		// Returns a new INT3 built from the stored offset rather than the field itself.
		return new INT3(m_n3LocalAtk);
	}

	public INT3 GetGlobalAttackIndex()
	{
		return new INT3(m_n3Index + m_n3LocalAtk);
	}

	public int GetNumSpells()
	{
		return m_Spells.Count;
	}

	public Spell GetSpell(int n)
	{
		// Out-of-range indexes, including -1, give null.
		return (-1 < n && n < m_Spells.Count) ? m_Spells[n] : null;
	}

	public Spell GetUseSpell()
	{
		return GetSpell(m_nUseSpell);
	}

	public int GetUseSpellIndex()
	{
		return m_nUseSpell;
	}

	public int GetMovedCount()
	{
		return m_nMovedCount;
	}

	public bool GetKBFlag()
	{
		return m_bKBFlag;
	}

	public bool IsMoved()
	{
		return m_bMoved;
	}

	public bool IsStartedChant()
	{
		return m_bStartedChant;
	}

	public bool IsStartedAttack()
	{
		return m_bStartedAttack;
	}

	public bool IsStartedKB()
	{
		return m_bStartedKB;
	}

	public bool IsAttacked()
	{
		return m_bAttacked;
	}

	public bool IsEndChant()
	{
		// A chant is finished one second after StartChant reset the timer.
		return m_fChantTime >= 1.0f;
	}

	public void SetRenderEnable(bool b)
	{
		Utils.SetRenderEnable(transform, b);
	}

	public void HideArrowUI()
	{
		m_UI.SetLine(Line.MOVE, new List<INT3>());
		m_UI.SetLine(Line.ATK, new List<INT3>());
	}
	
	public void SetSpecialState(string key)
	{
		// An existing child refreshes its duration; otherwise a new one is made from
		// "Dorratec/Status/<key>". While Kekkai is active, only "Stop" can be added.
		var target = transform.FindChild(key);
		if (target)
		{
			target.GetComponent<SpecialState>().InitDuration();
		}
		else if (!GetSpecialState("Kekkai") || key == "Stop")
		{
			Utils.InstantiateChild(transform, "Dorratec/Status/" + key);
		}

		// A camouflaged unit gets the Opticamo shader on its own side and is hidden from the other
		// side.
		if (GetSpecialState("Camouflage"))
		{
			if (GetTeam() == Global.nPlayerNo)
			{
				m_FaceMaterial.shader = Shader.Find("Custom/Dorratec/Opticamo");
				for (int i = 0; i < m_BodyMaterials.Count; i++)
					m_BodyMaterials[i].shader = Shader.Find("Custom/Dorratec/Opticamo");
			}
			else
			{
				Utils.SetRenderEnable(transform, false);
			}
		}

		if (GetSpecialState("TheWorld"))
		{
			Utils.SetRenderLayer(m_ModelObj.transform, "TheWorld");
			m_FaceMaterial.shader = Shader.Find("Custom/Dorratec/Red3y3s");
		}
	}
	
	public void ReduceSpecialState()
	{
		if (IsStop())
		{
			// Iterates backwards so indices stay valid if a state removes its own child; while
			// stopped, only Stop and TheWorld count down.
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				var stat = transform.GetChild(i).GetComponent<SpecialState>();
				if (stat)
				{
					if (stat.name == "Stop" || stat.name == "TheWorld")
						stat.Reduce();
				}
			}
		}
		else
		{
			// Fever queues 10 damage through AddDamage, so it takes effect at the next
			// ApplyDamage.
			if (GetSpecialState("Fever"))
				AddDamage(10, GetIndex());
	
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				var stat = transform.GetChild(i).GetComponent<SpecialState>();
				if (stat)
					stat.Reduce();
			}
		}

		// Shaders, visibility and layer return to normal only after both Camouflage and TheWorld
		// have ended.
		if (!GetSpecialState("Camouflage") && !GetSpecialState("TheWorld"))
		{
			m_FaceMaterial.shader = m_OriginalFaceShader;
			for (int i = 0; i < m_BodyMaterials.Count; i++)
				m_BodyMaterials[i].shader = m_OriginalBodyShaders[i];

			Utils.SetRenderEnable(transform, true);
			Utils.SetRenderLayer(m_ModelObj.transform, "Default");
		}
	}
	
	public bool GetSpecialState(string key)
	{
		var target = transform.FindChild(key);
		// A child with this name counts only while its SpecialState reports alive.
		if (target && target.GetComponent<SpecialState>().IsAlive())
			return true;

		return false;
	}
	
	public void SetPropertyMode(int mode)
	{
		m_UI.SetPropertyMode(mode);
	}

	public bool IsReadyToRun()
	{
		// True from SetActData until the next Init.
		return m_bReadyToRun;
	}

	#endregion
	
	public void OnGUI ()
	{
	}
}
}
