/*
 * Makes a particle-system laser damage players. While the component is enabled, each late update
 * reads every live particle, removes any that lie within _TargetRadius of a tracked player, and
 * sums _DamagePerParticle for each such hit into that player's damage for the frame. The damage is
 * then applied once per player. While any bullet wave exists, a set tracked through BulletWave's
 * static events, particles inside a wave's kill radius are removed instead and no player is hurt.
 * The component starts disabled; trigger stays turn it on, and trigger exits or a frame with no
 * shielded target hit turn it off.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleLaser : MonoBehaviour
{
	/// <summary>
	/// Per-player accumulator; _FrameDamage is reset at the start of every LateUpdate.
	/// </summary>
	public class LaserTarget
	{
		public Player _Player;
		public Transform _Transform;
		public float _FrameDamage;
		public Vector3 _LastHitPosition;
	}

	public float _DamagePerParticle;
	/// <summary>
	/// -1 means no hit effect is spawned.
	/// </summary>
	public int _HitFxIndex = -1;
	public float _TargetRadius;
	public float _LifetimeLandscape = 2.0f;
	public float _LifetimePortrait = 2.0f;
	public ParticleSystem _LaserEmitter;
	public ParticleSystem _GlowEmitter;
	
	private ParticleSystem m_Shuriken;
	private Transform m_CoTransform;
	private ParticleSystem.Particle[] m_Particles;
	private float m_fSqrRadius;
	private float m_fFrameDamage;
	private bool m_AssignParticles;
	/// <summary>
	/// Set once in Start; with local simulation, particle positions are converted with
	/// TransformPoint before any distance check.
	/// </summary>
	private bool m_UseWorldSpace;
	private bool m_bLaserEnabled;
	private List<BulletWave> m_MegaBombList = new List<BulletWave>();
	private List<LaserTarget> m_Targets = new List<LaserTarget>();
	
	/// <summary>
	/// This only switches emission; whether hits are checked depends on the component's enabled
	/// state.
	/// </summary>
	public bool LaserEnabled
	{
		get
		{
			return m_bLaserEnabled;
		}
		set
		{
			m_bLaserEnabled = value;
			_LaserEmitter.enableEmission = m_bLaserEnabled;
			
			if( _GlowEmitter )
			{
				_GlowEmitter.enableEmission = m_bLaserEnabled;
			}
		}
	}
	
	void Awake()
	{
		BulletWave.EventBulletWaveCreated += EvBulletWaveCreated;
		BulletWave.EventBulletWaveDestroyed += EvBulletWaveDestroyed;
		Player.EventPlayerDestroyed += EvPlayerDestroyed;
	}
	
	void OnDestroy()
	{
		BulletWave.EventBulletWaveCreated -= EvBulletWaveCreated;
		BulletWave.EventBulletWaveDestroyed -= EvBulletWaveDestroyed;
		Player.EventPlayerDestroyed -= EvPlayerDestroyed;
	}
	
	void Start()
	{
		m_Shuriken = GetComponent<ParticleSystem>();
		m_CoTransform = transform;
		// The radius is squared so it can be compared with SqrMagnitude: a radius of 1.5 gives
		// 2.25.
		m_fSqrRadius = _TargetRadius * _TargetRadius;

        if (Player.singleton != null)            
		{
			LaserTarget target = new LaserTarget();
			target._Player = Player.singleton;
			target._Transform = Player.singleton.transform;
			target._FrameDamage = 0;
			m_Targets.Add( target );
		}

        if (Player.secondPlayer)
		{
			LaserTarget target = new LaserTarget();
			target._Player = Player.secondPlayer;
			target._Transform = Player.secondPlayer.transform;
			target._FrameDamage = 0;
			m_Targets.Add( target );
		}

        m_UseWorldSpace = m_Shuriken.simulationSpace == ParticleSystemSimulationSpace.World;
		// Checking stays off until a trigger stay enables it.
		enabled = false;

        float fLifetime = GameSettings.LandscapeMode ? _LifetimeLandscape : _LifetimePortrait;
        if (_LaserEmitter)
        {
            _LaserEmitter.startLifetime = fLifetime;
        }

        if (_GlowEmitter)
        {
            _GlowEmitter.startLifetime = fLifetime;
        }
	}
	
	void LateUpdate()
	{
		if( m_Targets.Count == 0 )
		{
			return;
		}
		
		foreach( LaserTarget target in m_Targets )
		{
			target._FrameDamage = 0;
		}
		
		// The array is sized to the current particle count each frame.
		m_Particles = new ParticleSystem.Particle[ m_Shuriken.particleCount ];
		m_Shuriken.GetParticles( m_Particles );
		m_AssignParticles = false;

		// When any bullet wave exists, only this branch runs, so players take no damage that
		// frame.
		if( m_MegaBombList.Count > 0 )
		{
			if( m_UseWorldSpace )
			{
				for( int nParticle = 0; nParticle < m_Particles.Length; nParticle++ )
				{
					for( int nBulletWave = 0; nBulletWave < m_MegaBombList.Count; nBulletWave++ )
					{
						if( Vector3.SqrMagnitude( m_Particles[ nParticle ].position - m_MegaBombList[ nBulletWave ].Position ) < m_MegaBombList[ nBulletWave ].SqrBulletKillRadius )
						{
							// A lifetime of 0 removes the particle once it is written back. A
							// particle inside several waves' radii spawns one hit effect per wave.
							m_Particles[ nParticle ].lifetime = 0;
							m_AssignParticles = true;

							if( _HitFxIndex > -1 )
							{
								TSingleton<FXManager>.singleton.HitFX( _HitFxIndex, m_Particles[ nParticle ].position );
							}
						}
					}
				}
			}
			else
			{
				for( int nParticle = 0; nParticle < m_Particles.Length; nParticle++ )
				{
					for( int nBulletWave = 0; nBulletWave < m_MegaBombList.Count; nBulletWave++ )
					{
						if( Vector3.SqrMagnitude( m_CoTransform.TransformPoint( m_Particles[ nParticle ].position ) - m_MegaBombList[ nBulletWave ].Position ) < m_MegaBombList[ nBulletWave ].SqrBulletKillRadius )
						{
							m_Particles[ nParticle ].lifetime = 0;
							m_AssignParticles = true;

							if( _HitFxIndex > -1 )
							{
								TSingleton<FXManager>.singleton.HitFX( _HitFxIndex, m_CoTransform.TransformPoint( m_Particles[ nParticle ].position ) );
							}
						}
					}
				}
			}
		}
		else
		{
			if( m_UseWorldSpace )
			{
				for( int nParticle = 0; nParticle < m_Particles.Length; nParticle++ )
				{
					foreach( LaserTarget target in m_Targets )
					{
						// A particle near both players counts for both. Example: three hits on one
						// player at 0.5 each add up to 1.5.
						if( target._Player != null && Vector3.SqrMagnitude( m_Particles[ nParticle ].position - target._Transform.position ) < m_fSqrRadius )
						{
							m_Particles[ nParticle ].lifetime = 0;
							target._FrameDamage += _DamagePerParticle;
							target._LastHitPosition = m_Particles[ nParticle ].position;
							m_AssignParticles = true;
	
							if( _HitFxIndex > -1 )
							{
								TSingleton<FXManager>.singleton.HitFX( _HitFxIndex, m_Particles[ nParticle ].position );
							}
						}
					}
				}
			}
			else
			{
				for( int nParticle = 0; nParticle < m_Particles.Length; nParticle++ )
				{
					foreach( LaserTarget target in m_Targets )
					{
						if( target._Player != null && Vector3.SqrMagnitude( m_CoTransform.TransformPoint( m_Particles[ nParticle ].position ) - target._Transform.position ) < m_fSqrRadius )
						{
							m_Particles[ nParticle ].lifetime = 0;
							target._FrameDamage += _DamagePerParticle;
							target._LastHitPosition = m_CoTransform.TransformPoint( m_Particles[ nParticle ].position );
							m_AssignParticles = true;
							
							if( _HitFxIndex > -1 )
							{
								TSingleton<FXManager>.singleton.HitFX( _HitFxIndex, m_CoTransform.TransformPoint( m_Particles[ nParticle ].position ) );
							}
						}
					}
				}
			}
		}
		
		if( m_AssignParticles )
		{
			// Particles are written back only when at least one was removed.
			m_Shuriken.SetParticles( m_Particles, m_Particles.Length );
			bool bCloseLaser = true;

			// Damage is applied only to players whose Shield is above 0. If none qualifies,
			// checking turns off until the next trigger stay.
			foreach( LaserTarget target in m_Targets )
			{			
				if( target._Player != null && target._Player.Shield > 0 )
				{
					bCloseLaser = false;
					target._Player.TakeDamage( target._FrameDamage, target._LastHitPosition, 0 );
				}
			}

			if( bCloseLaser )
			{
				enabled = false;
			}
		}
	}
	
	void OnTriggerStay( Collider other )
	{
		enabled = true;
	}
	
	void OnTriggerExit( Collider other )
	{
		enabled = false;
	}
	
	void EvBulletWaveCreated( BulletWave wave )
	{
		m_MegaBombList.Add( wave );
	}
	
	void EvBulletWaveDestroyed( BulletWave wave )
	{
		m_MegaBombList.Remove( wave );
	}
	
	void EvPlayerDestroyed( Player player )
	{
		for( int nIndex = 0; nIndex < m_Targets.Count; nIndex++ )
		{
			if( m_Targets[ nIndex ] != null && m_Targets[ nIndex ]._Player == player )
			{
				// The entry stays in the list, but with a null player it is skipped by every hit
				// and damage check.
				m_Targets[ nIndex ]._Player = null;
			}
		}
	}
}
