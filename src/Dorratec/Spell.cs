/*
 * Runs one spell's data and visual timeline. Awake turns the FiringRange and AttackRange marker
 * children into grid indexes and removes the markers. Play resets the timer and takes the attack
 * cells, shot end points and hit walls for one cast. Each Update spawns every effect whose TIME
 * has been reached, at most once per Play, moves the shot object and spawns the shot's end effect
 * when it arrives, while LateUpdate advances the timer. StartChant and EndChant add and remove
 * chant effects as children around a cast.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dorratec
{
	public class Spell : MonoBehaviour
	{
		[System.Serializable]
		public class SpellEffect
		{
			public GameObject PREFAB;
			public enumEffectPosition TYPE;
			public float TIME;
			public Vector3 OFFSET_POSITION;
			/// <summary>
			/// Starts true, so no effect spawns from Update until Play clears the flag.
			/// </summary>
			internal bool isInstantiated = true;
		}

		public enum enumType
		{
			NORMAL,
			HORIZONTAL_SHOT,
			HORIZONTAL_BOMB,
			HORIZONTAL_LASER,
			VERTICAL_SHOT,
			VERTICAL_BOMB,
			VERTICAL_LASER,
		}
		public enum enumEffectPosition
		{
			OWN,
			CHANT,
			TARGET,
			HIT,
			SHOT,
			SHOT_DEATH,
			RANGE,
		}

		public string NAME = string.Empty;
		public string FULL_NAME = string.Empty;
		public string MEMO = string.Empty;
		public enumType TYPE;
		public int DELAY = 2;
		public int COST;
		public int ATTACK = 10;
		public float WIND;
		public float HIT_TIME = 1f;
		public float SHOT_SPEED = 5.0f;
		private List<SpellEffect> m_EffectReferences = new List<SpellEffect>();
		public Vector4 FieldColorParams = Vector4.zero;
		public List<SpellEffect> EFFECTS;
		private List<INT3> m_FiringRange = new List<INT3>();
		private List<INT3> m_AttackRange = new List<INT3>();

		private GameObject m_rShot = null;
		private Vector3 m_vTarget = Vector3.zero;
		private Vector3 m_vShotDeath = Vector3.zero;
		private List<INT3> m_TranslatedAttackRange = new List<INT3>();
		private List<INT3> m_HitWallIndexes	= new List<INT3>();
		private float m_fTime = 0;
		private bool m_bWinded = false;

		void OnValidate()
		{
			DELAY = Mathf.Clamp(DELAY, 1, 3);
		}

		void Awake()
		{
			// Removing the clone suffix keeps the spell named like its prefab.
			name = Utils.DeleteCloneString(name);

			Transform parent = transform.FindChild("FiringRange");
			for (int i = 0; i < parent.childCount; i++)
			{
				m_FiringRange.Add(Utils.PositionToIndex(parent.GetChild(i).position));
			}
			// Marker positions are read before the marker objects are destroyed, so only the index
			// lists remain.
			Destroy(parent.gameObject);
			parent = transform.FindChild("AttackRange");
			for (int i = 0; i < parent.childCount; i++)
			{
				m_AttackRange.Add(Utils.PositionToIndex(parent.GetChild(i).position));
			}
			Destroy(parent.gameObject);

			MEMO = MEMO.Replace(" ", System.Environment.NewLine);
		}

		
		// Use this for initialization
		void Start ()
		{

		}
		
		// Update is called once per frame
		void Update ()
		{
			// Update leaves CHANT effects to StartChant and never spawns HIT effects. A SHOT_DEATH
			// effect spawns here only for HORIZONTAL_LASER; otherwise it is just marked done, and
			// the arrival check below creates it.
			EFFECTS.ForEach(delegate(SpellEffect effect)
			{
				if (effect.isInstantiated == false)
				{
					if (effect.TIME <= m_fTime)
					{
						if (effect.TYPE == enumEffectPosition.OWN ||
						    effect.TYPE == enumEffectPosition.TARGET ||
						    effect.TYPE == enumEffectPosition.SHOT ||
						    effect.TYPE == enumEffectPosition.RANGE ||
						    effect.TYPE == enumEffectPosition.SHOT_DEATH)
						{
							effect.isInstantiated = true;
							if (effect.TYPE == enumEffectPosition.TARGET)
							{
								GameObject g = Instantiate(effect.PREFAB, m_vTarget, transform.rotation) as GameObject;
								g.name = effect.PREFAB.name;
							}
							else if (effect.TYPE == enumEffectPosition.RANGE)
							{
								// One copy spawns per attack cell, placed at the ground position
								// of each index.
								m_TranslatedAttackRange.ForEach(delegate(INT3 pos)
								{
									GameObject g = Instantiate(effect.PREFAB, Utils.IndexToGroundPosition(pos), transform.rotation) as GameObject;
									g.name = effect.PREFAB.name;
								});
							}
							else if (effect.TYPE == enumEffectPosition.SHOT_DEATH && TYPE == enumType.HORIZONTAL_LASER)
							{
								m_HitWallIndexes.ForEach(delegate(INT3 pos)
								{
									GameObject g = Instantiate(effect.PREFAB, Utils.IndexToGroundPosition(pos), transform.rotation) as GameObject;
									g.name = effect.PREFAB.name;
								});
							}
							else if (effect.TYPE == enumEffectPosition.OWN ||
							         effect.TYPE == enumEffectPosition.SHOT)
							{
								GameObject g = Instantiate(effect.PREFAB, transform.position, transform.rotation) as GameObject;
								g.name = effect.PREFAB.name;
								if (effect.TYPE == enumEffectPosition.SHOT)
								{
									m_rShot = g;
								}
								// For this one named prefab, each child under Root is stretched
								// along its local z by len divided by 11. len is 8 unless a hit
								// wall shares the child's x and y index: a wall whose index
								// difference has length 5 gives a scale of 5/11, about 0.45.
								if (g.name == "p_efc_mrs_at21")
								{
									float maxLen = 11.0f;
									Transform root = Utils.FindChild(g.transform, "Root");
									for (int i = 0; i < root.childCount; i++)
									{
										float len = 8.0f;
										Transform child = root.GetChild(i);
										// The child's grid cell is sampled 1.5 units below it and
										// half a unit ahead of it.
										Vector3 base_position = child.transform.position + new Vector3(0, -1.5f, 0) + child.transform.forward * 0.5f;
										INT3 startIndex = Utils.PositionToIndex(base_position);
										INT3 hitIndex = m_HitWallIndexes.Find(end => end.x == startIndex.x && end.y == startIndex.y);
										if (hitIndex != null)
										{
											len = (hitIndex - startIndex).ToVector().magnitude;
										}
										child.transform.localScale = new Vector3(1, 1, len / maxLen);
									}
								}
							}
						}
					}
				}
			});

			if (m_rShot)
			{
				// The shot moves SHOT_SPEED units per second along its forward axis; at the
				// default 5 it reaches an end point 10 units away in about 2 seconds.
				m_rShot.transform.position += (m_rShot.transform.forward * SHOT_SPEED)
							* Utils.GetDeltaTime();
				float distShotPosition = Vector3.Distance(transform.position, m_rShot.transform.position);
				float distShotDeath = Vector3.Distance(transform.position, m_vShotDeath);
				// Arrival is judged by distance from the caster, so the shot counts as arrived
				// once it is at least as far out as the end point, in any direction.
				if (distShotPosition >= distShotDeath)
				{
					// ガントレットのSHOT_DEATHはプレハブに持たせたいが
					// スペルで毎回生成する方法を維持しておきたいのでここで生成する
					SpellEffect shot_death = EFFECTS.Find(obj => obj.TYPE == enumEffectPosition.SHOT_DEATH);
					if (shot_death != null)
					{
						Instantiate(shot_death.PREFAB, m_vShotDeath, m_rShot.transform.rotation);
					}
					Destroy(m_rShot.gameObject);
				}
			}

			if ((m_bWinded == false) && (m_fTime >= HIT_TIME))
			{
				m_bWinded = true;
			}
		}

		void LateUpdate()
		{
			// The timer advances after Update, so an effect with TIME 0 spawns on the first Update
			// after Play.
			m_fTime += Utils.GetDeltaTime();
		}

		public void StartChant()
		{
			EFFECTS.ForEach(delegate(SpellEffect obj)
			{
				if (obj.TYPE == enumEffectPosition.CHANT)
				{
					GameObject g = Instantiate(obj.PREFAB, transform.position, transform.rotation) as GameObject;
					// Stripping the clone suffix lets EndChant find the child by its prefab name.
					g.name = Utils.DeleteCloneString(g.name);
					g.transform.parent = transform;
				}
			});
		}
		public void EndChant()
		{
			EFFECTS.ForEach(delegate(SpellEffect src)
			{
				if (src.TYPE == enumEffectPosition.CHANT)
				{
					// Finds one child per CHANT effect by name, so each call removes at most one
					// instance per effect.
					Transform t = transform.FindChild(src.PREFAB.name);
					if (t)
					{
						Destroy(t.gameObject);
					}
				}
			});
		}

		/// <summary>
		/// Stores the caller's lists themselves rather than copies. The first shot end serves as
		/// both the target and the shot end point, and an empty shotEnds keeps the points from the
		/// previous cast.
		/// </summary>
		public void Play(List<INT3> translatedAttackRange, List<INT3> shotEnds, List<INT3> hitWalls)
		{
			m_fTime = 0f;

			EFFECTS.ForEach(delegate(SpellEffect obj)
			{
				obj.isInstantiated = false;
			});

			m_bWinded = false;
			m_HitWallIndexes = hitWalls;
			m_TranslatedAttackRange = translatedAttackRange;
			if (shotEnds.Count > 0)
			{
				m_vTarget = Utils.IndexToGroundPosition(shotEnds[0]);
				m_vShotDeath = Utils.IndexToGroundPosition(shotEnds[0]);
			}
		}
		public List<INT3> GetFiringRange()
		{
			return m_FiringRange;
		}
		public List<INT3> GetAttackRange()
		{
			return m_AttackRange;
		}
		public enumType GetRangeType()
		{
			return TYPE;
		}
		public int GetDelay()
		{
			return DELAY;
		}
		public float GetHitTime()
		{
			return HIT_TIME;
		}
		public int GetAttack()
		{
			return ATTACK;
		}
		public int GetCost()
		{
			return COST;
		}
		public bool IsNormalType()
		{
			return (TYPE == enumType.NORMAL);
		}
		public bool IsHorizontalType()
		{
			if (TYPE == enumType.HORIZONTAL_SHOT ||
			    TYPE == enumType.HORIZONTAL_BOMB ||
			    TYPE == enumType.HORIZONTAL_LASER)
			{
				return true;
			}
			return false;
		}
		public bool IsVerticalType()
		{
			if (TYPE == enumType.VERTICAL_SHOT ||
			    TYPE == enumType.VERTICAL_BOMB ||
			    TYPE == enumType.VERTICAL_LASER)
			{
				return true;
			}
			return false;
		}
	}
}
