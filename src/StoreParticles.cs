using UnityEngine;

public class StoreParticles : MonoBehaviour
{
	private void Awake()
	{
		if (particles != null && particles.Length > 0)
		{
			int num = particles.Length;
			ParticleSystem.Particle[] array = new ParticleSystem.Particle[num];
			for (int i = 0; i < num; i++)
			{
				ParticleSave particleSave = particles[i];
				array[i] = default(ParticleSystem.Particle);
				array[i].angularVelocity = particleSave.angularVelocity;
				array[i].color = particleSave.color;
				array[i].lifetime = particleSave.lifetime;
				array[i].position = particleSave.position;
				array[i].randomSeed = particleSave.randomSeed;
				array[i].rotation = particleSave.rotation;
				array[i].size = particleSave.size;
				array[i].startLifetime = particleSave.startLifetime;
				array[i].velocity = particleSave.velocity;
			}
			base.particleSystem.loop = false;
			base.particleSystem.SetParticles(array, num);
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
		ParticleSystem.Particle[] array = new ParticleSystem.Particle[100];
		int particles = base.particleSystem.GetParticles(array);
		this.particles = new ParticleSave[particles];
		for (int i = 0; i < particles; i++)
		{
			ParticleSystem.Particle particle = array[i];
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
