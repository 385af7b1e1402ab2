// Stand-in for the Unity engine's particles: ParticleSystem (Shuriken) and the legacy ParticleEmitter with
// their Particle structs. Emitted particles are held as set; nothing moves, ages or is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float lifetime;
			public float startLifetime;
			public float size;
			public float rotation;
			public float angularVelocity;
			public Color32 color;
			public uint randomSeed;
		}

		/// <summary>
		/// A fixed cap in this stub; in Unity the cap is the system's settable maxParticles, which
		/// starts at 1000.
		/// </summary>
		const int MaxParticles = 1000;

		readonly List<Particle> m_vParticles = new List<Particle>();
		bool m_bPlaying = true;
		bool m_bPaused;
		float m_fStart;
		float m_fTime;

		/// <summary>
		/// Only stored: this stub emits nothing over time, while a playing Unity system with
		/// emission enabled emits this many particles per second.
		/// </summary>
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public bool loop = true;
		public float playbackSpeed = 1f;
		public ParticleSystemSimulationSpace simulationSpace;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startRotation;

		public bool isPlaying { get { return m_bPlaying && !m_bPaused; } }

		public int particleCount { get { return m_vParticles.Count; } }

		// Playback time: runs with the game time while playing.
		public float time
		{
			get { return isPlaying ? m_fTime + (Time.time - m_fStart) * playbackSpeed : m_fTime; }
			set
			{
				m_fTime = value;
				m_fStart = Time.time;
			}
		}

		public void Play()
		{
			if (isPlaying)
				return;
			float t = m_bPaused ? time : 0f;
			m_bPlaying = true;
			m_bPaused = false;
			time = t;
		}

		public void Pause()
		{
			if (!isPlaying)
				return;
			m_fTime = time;
			m_bPaused = true;
		}

		public void Stop()
		{
			m_fTime = time;
			m_bPlaying = false;
			m_bPaused = false;
		}

		public void Clear() { m_vParticles.Clear(); }

		// New particles at the system's position, with the start values.
		public void Emit(int count)
		{
			Vector3 pos = simulationSpace == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero;
			for (int i = 0; i < count && m_vParticles.Count < MaxParticles; i++)
				m_vParticles.Add(new Particle
				{
					position = pos,
					velocity = transform.forward * startSpeed,
					lifetime = startLifetime,
					startLifetime = startLifetime,
					size = 1f,
					rotation = startRotation,
					color = new Color32(255, 255, 255, 255),
					randomSeed = (uint)Random.Range(0, int.MaxValue)
				});
		}

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, m_vParticles.Count);
			m_vParticles.CopyTo(0, particles, 0, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			m_vParticles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++)
				m_vParticles.Add(particles[i]);
		}
	}

	// Particle of the legacy ParticleEmitter.
	public struct Particle
	{
		public Vector3 position;
	}

	public class ParticleEmitter : Component
	{
		readonly List<Particle> m_vParticles = new List<Particle>();

		public int particleCount { get { return m_vParticles.Count; } }

		public Particle[] particles
		{
			get { return m_vParticles.ToArray(); }
			set
			{
				m_vParticles.Clear();
				if (value != null)
					m_vParticles.AddRange(value);
			}
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
				m_vParticles.Add(new Particle { position = transform.position });
		}

		public void ClearParticles() { m_vParticles.Clear(); }
	}

	public partial class GameObject
	{
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public partial class Component
	{
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}
}
