/*
 * Counts down a state's remaining duration after spawning its effect as a child in Awake, and
 * destroys the state object when the count reaches zero.
 */
using UnityEngine;

namespace Dorratec
{
	public class SpecialState : MonoBehaviour
	{
		public GameObject EFFECT_PREFAB;
		public int DURATION = 1;
		private int m_nDuration = 1;

		void Awake()
		{
			InitDuration();

			if(EFFECT_PREFAB)
			{
				GameObject effect = Instantiate(EFFECT_PREFAB, transform.position, transform.rotation) as GameObject;
				effect.transform.parent = transform;
			}
		}

		// Use this for initialization
		void Start ()
		{

		}
		
		// Update is called once per frame
		void Update ()
		{

		}

		public void InitDuration()
		{
			m_nDuration = DURATION;
		}
		/// <summary>
		/// With DURATION 3, the third call brings the count to 0 and destroys the object.
		/// </summary>
		public void Reduce()
		{
			m_nDuration--;

			if (m_nDuration == 0)
			{
				Destroy(gameObject);
			}
		}
		public bool IsAlive()
		{
			if (m_nDuration == 0)
			{
				return false;
			}
			return true;
		}
	}
}
