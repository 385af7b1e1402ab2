/*
 * Expanding damage wave. ActivateBullet marks it player-fired, sets its damage and enables it.
 * Update then grows its scale, counts down ttl, keeps the kill radius in step and ends the wave
 * through EvWaveFinished when ttl reaches 0. Active waves sit in the shared Bullet.m_MegabomsFired
 * list from ActivateBullet until OnDestroy, and each static event is raised at one of those two
 * points.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletWave : Bullet
{
	#region Events
	
    public static event System.Action<BulletWave> EventBulletWaveCreated;
    public static event System.Action<BulletWave> EventBulletWaveDestroyed;
    #endregion
	
	public float GrowthSpeed;

	public float _DamageOnEnter		= 30.0f;

	public SphereCollider _BulletKillCollider;
	
	private float m_fBulletKillRadius;

	private Transform m_BulletKillTransform;

	public float Range{
		// Range is the total growth over ttl: GrowthSpeed 4 with Range 20 gives a ttl of 5.
		get{ return ttl * GrowthSpeed; }
		set{ ttl = value / GrowthSpeed; }
	}

	public float SqrBulletKillRadius 
	{
		get 
		{
			return m_fBulletKillRadius * m_fBulletKillRadius;
		}
	}
	public float BulletKillRadius {
		get 
		{
			return m_fBulletKillRadius;
		}
	}

	public Vector3 ColliderPosition 
	{
		get 
		{
			return m_BulletKillTransform.position;
		}
	}
	
	public static List<BulletWave> MegabomsFired{
		get{
			return Bullet.m_MegabomsFired;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		if(!_BulletKillCollider)
		{
			_BulletKillCollider = gameObject.GetComponent<SphereCollider>();
		}
		// Falls back to the wave's own transform when there is no sphere collider, so
		// ColliderPosition always has a transform to read.
		m_BulletKillTransform = _BulletKillCollider ? _BulletKillCollider.transform : transform;
	}

	protected override void Update()
	{
		// base.Update is not called; all of the wave's per-frame work is done here.
		m_COTransform.localScale = m_COTransform.localScale + Vector3.one * GrowthSpeed * Time.deltaTime;
		ttl -= Time.deltaTime;

		if(_BulletKillCollider)
		{
			// The world radius is the scale times the collider's local radius: a scale of 3 and a
			// radius of 0.5 give 1.5.
			m_fBulletKillRadius = m_COTransform.localScale.x * _BulletKillCollider.radius;
		}

		if( ttl <= 0 )
		{
			EvWaveFinished();
		}
	}

	protected virtual void EvWaveFinished()
	{
		Destroy(gameObject);
	}

	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// выстреленная мегабомба больше не активна, результат работы передан в MegaBombWave
		Bullet.m_MegabomsFired.Remove(this);

		if (EventBulletWaveDestroyed != null)
		{
			EventBulletWaveDestroyed(this);
		}
	}
	
	
	protected virtual void OnTriggerEnter(Collider other)
	{
		// сделано по аналогии с BulletMissile
		Rigidbody rb = other.attachedRigidbody;
		// Enemies are reached through the collider's attached Rigidbody, and hidden enemies are
		// ignored.
		if(rb){
		    Enemy m = rb.GetComponent<Enemy>();
		    if(m != null && m.isVisible)
		    {
				m.TakeDamage(Damage);
		    }
		}
	}
	
	public virtual void ActivateBullet() {
		projectedByPlayer = true;

		// скорость урона выводится из карт
		// модификация урона отмечается в потомках - MegaBombWave и BulletWave

		Damage		= _DamageOnEnter;
		
		base.enabled = true;
		// этот снаряд уже не используется при запуске мегабомбы
		Bullet.m_MegabomsFired.Add(this);
		
		if (EventBulletWaveCreated != null)
		{
			EventBulletWaveCreated(this);
		}
	}
}
