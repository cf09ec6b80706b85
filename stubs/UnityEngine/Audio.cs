// A stand-in for Unity's audio: nothing is heard, but a source plays for its clip's length (from
// the WAV header) by Time.time.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		// Seconds = size of the "data" chunk / bytes per second from the "fmt " chunk.
		internal static AudioClip FromWavFile(string file)
		{
			byte[] b = File.ReadAllBytes(file);
			int byteRate = 0;
			for (int i = 12; i + 8 <= b.Length; )
			{
				string id = Encoding.ASCII.GetString(b, i, 4);
				int size = BitConverter.ToInt32(b, i + 4);
				if (id == "fmt ") byteRate = BitConverter.ToInt32(b, i + 16);
				if (id == "data") return new AudioClip { length = byteRate > 0 ? (float)size / byteRate : 0 };
				i += 8 + size + (size & 1);
			}
			return new AudioClip();
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop, playOnAwake = true;
		bool m_Playing;
		float m_Start, m_OneShotEnd = float.NegativeInfinity;

		void Awake() { if (playOnAwake) Play(); }

		public void Play()
		{
			if (clip == null) return;
			m_Playing = true;
			m_Start = Time.time;
		}
		public void PlayOneShot(AudioClip clip, float volumeScale = 1)
		{
			if (clip != null) m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + clip.length);
		}
		public bool isPlaying
		{
			get { return m_Playing && clip != null && (loop || Time.time < m_Start + clip.length) || Time.time < m_OneShotEnd; }
		}
	}
}
