/*
 * Keeps a list of junk positions. Each frame it pulls positions within _MagnetRange toward
 * _PlayerTransform, removes those within _CollectRange, and draws the rest as particles of a
 * ParticleEmitter. AddJunk appends positions. With a non-zero _RandomSpawnInterval, RandomJunk
 * adds one on a sphere of radius 25 at that interval.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmallJunkManager : MonoBehaviour
{
	public ParticleEmitter _JunkParticleEmitter;
	public float _MagnetRange;
	public float _MagnetPower;
	public float _CollectRange;

	public float _RandomSpawnInterval;

	public Material _SharedJunkMaterial;

	public float _PerFrameOffset;
	public Transform _PlayerTransform;

	List<Vector3> m_JunkPositions = new List<Vector3>();
	int m_nLastCount = 0;

	// Use this for initialization
	void Start()
	{
		if( _RandomSpawnInterval != 0.0f )
		{
			InvokeRepeating( "RandomJunk", _RandomSpawnInterval, _RandomSpawnInterval );
		}
	}
	
	// Update is called once per frame
	void LateUpdate()
	{
		for( int i = 0; i < m_JunkPositions.Count; ++i )
		{
			float distance = Vector3.Distance( m_JunkPositions[ i ], _PlayerTransform.position );
			if( distance < _MagnetRange )
			{
				// The pull is inverse-square: with _MagnetPower 8, junk 2 units away moves 8 / 4 =
				// 2 units per second.
				m_JunkPositions[ i ] = Vector3.MoveTowards( m_JunkPositions[ i ], _PlayerTransform.position, ( _MagnetPower / ( distance * distance ) ) * Time.deltaTime );

				if( distance < _CollectRange )
				{
					// The post-decrement keeps i on the element that shifted into the removed
					// slot.
					m_JunkPositions.RemoveAt( i-- );
				}
			}
		}

		// Particles are cleared and re-emitted only when the count changed; otherwise only their
		// positions are rewritten below.
		if( m_JunkPositions.Count != m_nLastCount || m_JunkPositions.Count != _JunkParticleEmitter.particleCount )
		{
			_JunkParticleEmitter.ClearParticles();
			_JunkParticleEmitter.Emit( m_JunkPositions.Count );

			m_nLastCount = m_JunkPositions.Count;
		}

		Particle[] particles = _JunkParticleEmitter.particles;
		for( int i = 0; i < particles.Length; ++i )
		{
			particles[i].position = m_JunkPositions[i];
		}

		_JunkParticleEmitter.particles = particles;
	}

	public void AddJunk( Vector3 position )
	{
		m_JunkPositions.Add( position );
		Debug.Log( m_JunkPositions.Count );
	}
	
	void RandomJunk()
	{
		AddJunk( Random.onUnitSphere * 25.0f );
	}
}
