// Stand-in for the Unity engine's animation: the legacy Animation component with its states, clips and events,
// and the Animator; values are held and nothing moves. A state plays from Play until Stop, or until its
// clip's length has passed (a looping state plays on).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationEvent
	{
		public float time;
	}

	public class AnimationClip : Object
	{
		readonly List<AnimationEvent> m_vEvents = new List<AnimationEvent>();

		public float length;
		public WrapMode wrapMode;

		/// <summary>
		/// The curve is dropped here, whereas Unity adds it to the clip and animates the named
		/// property with it.
		/// </summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { }

		public void ClearCurves() { }

		public void AddEvent(AnimationEvent evt) { m_vEvents.Add(evt); }
	}

	public class AnimationState
	{
		internal Animation m_Owner;
		bool m_bEnabled;
		float m_fSpeed = 1f;
		float m_fTime;
		float m_fStart;

		public string name;
		public AnimationClip clip;
		public WrapMode wrapMode;

		public float length { get { return clip != null ? clip.length : 0f; } }

		// Time runs with the game time while the state is enabled.
		public float time
		{
			get { return m_bEnabled ? m_fTime + (Time.time - m_fStart) * m_fSpeed : m_fTime; }
			set
			{
				m_fTime = value;
				m_fStart = Time.time;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public float speed
		{
			get { return m_fSpeed; }
			set
			{
				m_fTime = time;
				m_fStart = Time.time;
				m_fSpeed = value;
			}
		}

		public float normalizedSpeed
		{
			get { return length > 0f ? m_fSpeed / length : 0f; }
			set { speed = value * length; }
		}

		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				m_fTime = time;
				m_fStart = Time.time;
				m_bEnabled = value;
			}
		}

		internal bool Playing
		{
			get
			{
				if (!m_bEnabled)
					return false;
				WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : m_Owner.wrapMode != WrapMode.Default ? m_Owner.wrapMode : clip != null ? clip.wrapMode : WrapMode.Default;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever)
					return true;
				float t = time;
				return t >= 0f && t <= length;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_vStates = new List<AnimationState>();
		AnimationClip m_Clip;

		public bool playAutomatically = true;
		public WrapMode wrapMode;

		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null)
					State(value.name, value);
			}
		}

		// The state of that name; a state without a clip gets a blank clip of its name.
		public AnimationState this[string name] { get { return State(name, null); } }

		AnimationState State(string name, AnimationClip clip)
		{
			foreach (AnimationState s in m_vStates)
				if (s.name == name)
				{
					if (clip != null)
						s.clip = clip;
					return s;
				}
			if (clip == null)
			{
				clip = new AnimationClip();
				clip.name = name;
			}
			AnimationState state = new AnimationState { name = name, clip = clip, m_Owner = this };
			m_vStates.Add(state);
			return state;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_vStates)
					if (s.Playing)
						return true;
				return false;
			}
		}

		public bool Play() { return m_Clip != null && Play(m_Clip.name); }

		/// <summary>
		/// The mode is ignored and every other state is stopped; in Unity, StopSameLayer stops only
		/// the states on the same layer.
		/// </summary>
		public bool Play(PlayMode mode) { return Play(); }

		public bool Play(string animation)
		{
			// An unknown name gets a state with a blank clip, and the call returns true; Unity
			// returns false when there is no animation of that name.
			AnimationState state = this[animation];
			foreach (AnimationState s in m_vStates)
				if (s != state)
					s.enabled = false;
			// A state that has run its course starts again.
			if (!state.Playing)
				state.time = state.speed < 0f ? state.length : 0f;
			state.enabled = true;
			return true;
		}

		/// <summary>
		/// The animation plays at once without blending, whereas Unity fades it in over fadeLength
		/// seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Rewind(string name) { this[name].time = 0f; }

		public void Stop()
		{
			foreach (AnimationState s in m_vStates)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			s.enabled = false;
			s.time = 0f;
		}

		/// <summary>
		/// Nothing is sampled here; Unity applies the current state of every animation to the
		/// object.
		/// </summary>
		public void Sample() { }

		public IEnumerator GetEnumerator() { return m_vStates.ToArray().GetEnumerator(); }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;

		/// <summary>
		/// This does nothing, whereas Unity's Animator moves to the named state and plays it.
		/// </summary>
		public void Play(string stateName) { }
	}

	public partial class GameObject
	{
		public Animation animation { get { return GetComponent<Animation>(); } }
	}

	public partial class Component
	{
		public Animation animation { get { return GetComponent<Animation>(); } }
	}
}
