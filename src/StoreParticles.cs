/*
 * Saves a snapshot of a particle system's live particles into a serializable array and puts it
 * back on load. The Store menu item copies up to 100 live particles into particles; Awake rebuilds
 * particle structs from that array, turns looping off and hands them to the system. Random Emit
 * clears the system and emits 1000 new particles, giving a fresh layout to store.
 */
using UnityEngine;

public class StoreParticles : MonoBehaviour
{
	private void Awake()
	{
		// Nothing is restored when no snapshot has been stored.
		if (particles != null && particles.Length > 0)
		{
			ParticleSystem.Particle[] restoredParticles = new ParticleSystem.Particle[particles.Length];
			for (int i = 0; i < particles.Length; i++)
			{
				ParticleSave particleSave = particles[i];
				restoredParticles[i] = default(ParticleSystem.Particle);
				restoredParticles[i].angularVelocity = particleSave.angularVelocity;
				restoredParticles[i].color = particleSave.color;
				restoredParticles[i].lifetime = particleSave.lifetime;
				restoredParticles[i].position = particleSave.position;
				restoredParticles[i].randomSeed = particleSave.randomSeed;
				restoredParticles[i].rotation = particleSave.rotation;
				restoredParticles[i].size = particleSave.size;
				restoredParticles[i].startLifetime = particleSave.startLifetime;
				restoredParticles[i].velocity = particleSave.velocity;
			}
			// With looping off the system stops emitting after one duration.
			base.particleSystem.loop = false;
			base.particleSystem.SetParticles(restoredParticles, particles.Length);
		}
	}

	[ContextMenu("Random Emit")]
	private void Emit()
	{
		base.particleSystem.SetParticles(new ParticleSystem.Particle[0], 0);
		base.particleSystem.Emit(1000);
	}

	[ContextMenu("Store")]
	private void Store()
	{
		// The buffer holds 100, so GetParticles returns at most 100 and any further particles are
		// not saved.
		ParticleSystem.Particle[] liveParticles = new ParticleSystem.Particle[100];
		int nCount = base.particleSystem.GetParticles(liveParticles);
		this.particles = new ParticleSave[nCount];
		for (int i = 0; i < nCount; i++)
		{
			ParticleSystem.Particle particle = liveParticles[i];
			this.particles[i] = new ParticleSave();
			this.particles[i].angularVelocity = particle.angularVelocity;
			this.particles[i].color = particle.color;
			this.particles[i].lifetime = particle.lifetime;
			this.particles[i].position = particle.position;
			this.particles[i].randomSeed = particle.randomSeed;
			this.particles[i].rotation = particle.rotation;
			this.particles[i].size = particle.size;
			this.particles[i].startLifetime = particle.startLifetime;
			this.particles[i].velocity = particle.velocity;
		}
	}

	public ParticleSave[] particles;

	[System.Serializable]
	public class ParticleSave
	{
		public float angularVelocity;

		public Color32 color;

		public float lifetime;

		public Vector3 position;

		public uint randomSeed;

		public float rotation;

		public float size;

		public float startLifetime;

		public Vector3 velocity;
	}
}
