// Stand-in for the Unity engine's audio: clips, sources and the listener hold their values; nothing is heard.
// A source plays from Play until Stop, or until its clip's length has passed (a looping source plays on).
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Samples per second.
		internal const int Frequency = 44100;

		public float length;
	}

	public class AudioSource : Behaviour
	{
		bool m_bPlaying;
		bool m_bPaused;
		float m_fStart;
		float m_fTime;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;

		public bool isPlaying
		{
			get
			{
				if (!m_bPlaying || m_bPaused)
					return false;
				if (!loop && clip != null && time > clip.length)
					m_bPlaying = false;
				return m_bPlaying;
			}
		}

		// Playback position in seconds: advances with the game time while playing.
		public float time
		{
			get { return m_bPlaying && !m_bPaused ? m_fTime + (Time.time - m_fStart) * Math.Abs(pitch) : m_fTime; }
			set
			{
				m_fTime = value;
				m_fStart = Time.time;
			}
		}

		public int timeSamples
		{
			get { return (int)(time * AudioClip.Frequency); }
			set { time = (float)value / AudioClip.Frequency; }
		}

		public void Play()
		{
			if (clip == null)
				return;
			m_bPlaying = true;
			m_bPaused = false;
			time = 0f;
		}

		// The delay (in samples of 44.1 kHz) is not waited for.
		public void Play(ulong delay) { Play(); }

		public void Pause()
		{
			if (!m_bPlaying || m_bPaused)
				return;
			m_fTime = time;
			m_bPaused = true;
		}

		public void Stop()
		{
			m_bPlaying = false;
			m_bPaused = false;
			m_fTime = 0f;
		}

		// A one-shot sound does not change the source's state.
		public void PlayOneShot(AudioClip clip) { }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public partial class GameObject
	{
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}

	public partial class Component
	{
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}
}
