/*
 * Plays each listed AudioSource one or more times after a delay, spaced by an interval, timed from
 * when this component starts. OnValidate clamps the settings. Awake turns the component off if any
 * entry lacks a source. Start scales every AudioSource on the object by the SE volume. Update
 * starts each play that is due, and LateUpdate advances the shared clock.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Elbedor
{
    //エフェクトのサウンド再生クラス
    public class effect_sound : MonoBehaviour
    {
        [System.Serializable]
        public class AudioOption
        {
            public AudioSource audio;
            public float delay = 0.0f;		// サウンドの再生を遅らせる値(秒)
            public int play = 1;		// 再生回数
            public float interval = 0.1f;		// インターバル(秒)
            /// <summary>
            /// Being internal, this counter is not serialized and starts at zero each run.
            /// </summary>
            internal int playCount = 0;		// 再生回数カウント用
        }

        public List<AudioOption> m_Options = new List<AudioOption>();

        void OnValidate()
        {
            m_Options.ForEach(op =>
            {
                op.delay = Mathf.Max(0f, op.delay);
                op.play = Mathf.Max(1, op.play);
                op.interval = Mathf.Max(0f, op.interval);
            });
        }

        float m_fLocalTime;

        void Awake()
        {
            m_Options.ForEach(op =>
            {
                if (op.audio)
                {
                    op.audio.loop = false;
                }
                else
                {
                    Debug.LogError("AudioSource not found");
                    // Disabling stops both Update and LateUpdate, so no entry plays at all.
                    enabled = false;
                }
            });
        }

		private AudioSource[]	m_AudioSources;
        // Use this for initialization
        void Start()
        {
			m_AudioSources =	GetComponents<AudioSource>();
			foreach (AudioSource source in m_AudioSources) {
				source.volume *=	Dorratec.Common.GetSEVolume();
			}
        }

        // Update is called once per frame
        void Update()
        {
            m_Options.ForEach(op =>
            {
                // With delay 0.5, interval 0.1 and play 3, the plays fall at 0.5, 0.6 and 0.7 s.
                // At most one play per entry happens each frame, so a long frame pushes the
                // remaining plays onto later frames.
                if (op.play > op.playCount && m_fLocalTime >= op.delay + op.interval * op.playCount)
                {
                    op.audio.PlayOneShot(op.audio.clip);
                    ++op.playCount;
                }
            });
        }

        void LateUpdate()
        {
            // The clock advances after Update, so the first frame sees time 0 and a zero delay
            // plays at once.
            m_fLocalTime += Time.deltaTime;
        }
    }
}
