// A stand-in for Unity's animation and particle components: nothing moves, but clips, states and
// systems keep time by Time.time for the lengths a prefab gives them (1 s if not given).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	// A clip or state as a prefab gives it: { "name": "st00", "length": 1.5, "wrapMode": "Loop" }.
	[Serializable]
	public class ClipData
	{
		public string name = "";
		public float length = 1;
		public WrapMode wrapMode;
	}

	// Effect has a field of this type and reads nothing of it.
	[Serializable]
	public class AnimationCurve { }

	public sealed class AnimationClip : Object
	{
		public float length { get; private set; }
		public WrapMode wrapMode;
		internal AnimationClip(ClipData data) { name = data.name; length = data.length; wrapMode = data.wrapMode; }
	}

	public sealed class AnimationState
	{
		float m_Time, m_At, m_Speed = 1;	// the state's time was m_Time at Time.time == m_At
		bool m_Enabled;

		internal AnimationState(AnimationClip clip) { this.clip = clip; wrapMode = clip.wrapMode; }
		public AnimationClip clip { get; private set; }
		public string name { get { return clip.name; } }
		public float length { get { return clip.length; } }
		public WrapMode wrapMode;
		public float weight;
		public float time
		{
			get { return m_Enabled ? m_Time + (Time.time - m_At) * m_Speed : m_Time; }
			set { m_Time = value; m_At = Time.time; }
		}
		public float normalizedTime { get { return time / length; } set { time = value * length; } }
		public float speed { get { return m_Speed; } set { time = time; m_Speed = value; } }
		public bool enabled { get { return m_Enabled; } set { time = time; m_Enabled = value; } }

		// A looping (or clamped-forever) state plays on; any other stops at the end of its clip.
		internal bool playing
		{
			get { return m_Enabled && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || time < length); }
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		public List<ClipData> clips = new List<ClipData>();
		public bool playAutomatically = true;	// the first clip plays when the object wakes
		List<AnimationState> m_States;
		readonly Queue<string> m_Queue = new Queue<string>();

		List<AnimationState> States
		{
			get { return m_States ?? (m_States = clips.ConvertAll(c => new AnimationState(new AnimationClip(c)))); }
		}
		AnimationState Find(string name) { return States.Find(s => s.name == name); }

		void Awake() { if (playAutomatically && clips.Count > 0) Play(clips[0].name); }
		// A queued clip starts once nothing else plays.
		void Update() { if (m_Queue.Count > 0 && !isPlaying) Play(m_Queue.Dequeue(), false); }

		public AnimationState this[string name] { get { return Find(name); } }
		public AnimationClip GetClip(string name) { AnimationState s = Find(name); return s == null ? null : s.clip; }
		public bool isPlaying { get { return States.Exists(s => s.playing); } }
		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }

		// Stops the others; a state that already plays goes on without rewinding, as in Unity.
		public bool Play(string animation) { return Play(animation, true); }
		bool Play(string animation, bool clearQueue)
		{
			AnimationState state = Find(animation);
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			if (clearQueue) m_Queue.Clear();
			foreach (AnimationState s in States)
				if (s != state) { s.enabled = false; s.time = 0; s.weight = 0; }
			if (!state.playing) { state.enabled = false; state.time = 0; }
			state.enabled = true;
			state.weight = 1;
			return true;
		}
		// The fade is not blended: the new state takes over at once.
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public AnimationState PlayQueued(string animation)
		{
			AnimationState state = Find(animation);
			if (state == null) return null;
			if (isPlaying) m_Queue.Enqueue(animation);
			else Play(animation, false);
			return state;
		}
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }
	}

	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(float length, float normalizedTime) { this.length = length; this.normalizedTime = normalizedTime; }
		public float length { get; private set; }
		// Goes past 1 after the first play: its whole part counts the loops.
		public float normalizedTime { get; private set; }
	}

	public sealed class Animator : Behaviour
	{
		public List<ClipData> states = new List<ClipData>();	// the first is the default state
		ClipData m_State;
		float m_Start;

		// Enabling an Animator enters its default state, as in Unity.
		void OnEnable() { m_State = states.Count > 0 ? states[0] : new ClipData(); m_Start = Time.time; }

		public void Play(string stateName)
		{
			ClipData s = states.Find(c => c.name == stateName);
			if (s == null) { Debug.LogWarning("Animator.Play: State could not be found"); return; }
			m_State = s;
			m_Start = Time.time;
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (m_State == null) return new AnimatorStateInfo();
			return new AnimatorStateInfo(m_State.length, (Time.time - m_Start) / m_State.length);
		}
	}

	public sealed class ParticleSystem : Component
	{
		public float duration = 1, startLifetime;
		public bool loop, playOnAwake = true, enableEmission = true;
		bool m_Playing;
		float m_Start;

		void Awake() { if (playOnAwake) { m_Playing = true; m_Start = Time.time; } }

		// Alive while it loops or its last particles, born up to duration, still live.
		public bool IsAlive(bool withChildren = true)
		{
			if (m_Playing && (loop || Time.time - m_Start < duration + startLifetime)) return true;
			if (withChildren)
				foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
					if (p != this && p.IsAlive(false)) return true;
			return false;
		}
	}

	public sealed class ParticleEmitter : Component
	{
		public bool emit = true;
	}
}
