/*
 * Scales an AudioSource's volume every frame by the global SE or BGM volume and removes the object
 * once playback has run and stopped.
 */
using UnityEngine;

namespace Dorratec
{
	// サウンドを再生し、再生が終わったら自動で消滅します
	// Automatically destroyed when the sound finishes playback
	public class Sound : MonoBehaviour
	{
		public bool AUTO_DESTROY = true;
		public bool IS_SE = true;
		private AudioSource m_audioSource = null;
		private bool m_bStarted = false;
		private float m_fOriginalVolume = 1.0f;
		
		void Awake ()
		{
			m_audioSource = gameObject.GetComponent<AudioSource>();
			if (null == m_audioSource)
			{
				GameObject.Destroy(gameObject);
				return;
			}
			// The inspector volume is kept as the base, so repeated scaling never compounds: a
			// base of 0.5 with an SE volume of 0.8 stays 0.4.
			m_fOriginalVolume = m_audioSource.volume;
			
			SetVolume();
		}
		
		// Use this for initialization
		void Start ()
		{
			
		}
		
		// Update is called once per frame
		void Update ()
		{
			SetVolume();
		}

		// 音量を設定
		// Set volume
		void SetVolume()
		{
			if (null == m_audioSource)
			{
				return;
			}
			if (IS_SE)
			{
				m_audioSource.volume = m_fOriginalVolume * Common.GetSEVolume();
			}
			else
			{
				m_audioSource.volume = m_fOriginalVolume * Common.GetBGMVolume();
			}
		}

		void LateUpdate ()
		{
			if (null == m_audioSource)
			{
				return;
			}
			if (m_audioSource.isPlaying)
			{
				m_bStarted = true;
			}
			// Waiting until playback has been seen keeps a sound that has not started yet from
			// being destroyed at once.
			if (m_bStarted)
			{
				if (!m_audioSource.isPlaying)
				{
					GameObject.Destroy(gameObject);
				}
			}
		}
	}
}
