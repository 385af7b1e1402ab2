/*
 * Base class for weapons that spawn pooled bullets. Awake caches the transform and an optional
 * SfxStage and subscribes to the stage's end events, which disable the weapon. CreateBullet turns
 * a direction into a flat rotation, spawns and sets up the bullet, and plays its fire effect.
 * Subclasses supply the firing loop in LateUpdate and override IsPlayerWeapon and GetBulletDamage.
 */
using UnityEngine;

public class Weapon : MonoBehaviour 
{
	[System.NonSerialized]
	public bool		inheritRotation = true;
	[System.NonSerialized]
	public bool	inheritScrollSpeed = false;

	// Prefabs
	protected Bullet	m_coBulletPrefab;
	
	protected float			m_fFireRate;
	
	protected Transform		m_COTransform;
	
	protected SfxStage			m_CoSfxStage;
	
	protected Vector2		m_vSfxPitchMinMax = new Vector2(1.0f, 1.0f);
	protected Vector2		m_vSfxVolumeMinMax = new Vector2(1.0f, 1.0f);
	
	protected float			m_fFireTime = 1.0f;
	
	protected float 		m_fDamageMultipier = 1.0f;
	
	
	public float DamageMultiplier
	{
		set { m_fDamageMultipier = value; }
	}
	
	protected virtual void Awake()
	{
		m_COTransform = transform;
		m_CoSfxStage = gameObject.GetComponent<SfxStage>();
		
		Stage.EventGameCompleted += EvGameCompleted;
		Stage.EventGameOver += EvGameOver;
	}
	
	protected virtual void OnDestroy()
	{
		Stage.EventGameCompleted -= EvGameCompleted;
		Stage.EventGameOver -= EvGameOver;
	}
	
	protected virtual void Start(){}
	
	protected virtual void LateUpdate()
	{
		
	}
	
	public virtual void SetDelay(float delay)
	{
		// Subclasses count m_fFireTime up toward the fire rate, so a negative start holds back the
		// first shot by the delay.
		m_fFireTime = -delay;
	}
	
	public virtual void SetFireRate(float rate)
	{
		m_fFireRate = rate;
	}
	
	public virtual void Fire()
	{
		if(m_CoSfxStage)
		{
			float fSfxPitch = Random.Range(m_vSfxPitchMinMax.x, m_vSfxPitchMinMax.y);
			float fSfxVolume = Random.Range(m_vSfxVolumeMinMax.x, m_vSfxVolumeMinMax.y);
			
			m_CoSfxStage.Play(null, fSfxVolume,fSfxPitch);
		}
	}
	
	protected virtual void OnFire(){}
	
	public virtual void Detonate(){}
	
	protected Bullet CreateBullet(Vector3 position, Vector3 direction)
	{
		return CreateBullet(position, direction, m_coBulletPrefab);
	}
	
	protected Bullet CreateBullet(Vector3 position, Vector3 direction, Bullet prefab)
	{
		var scrollPosition = position;
		var scrollRotation = Quaternion.identity;
		
		if (!inheritScrollSpeed)
			scrollPosition = GameCamera.singleton.GetMainPlanePosition(position);
		
		// Only the horizontal part sets the heading, and the original length is put back as speed.
		// For example, (3,4,0) has length 5, flattens to (1,0,0) and becomes (5,0,0).
		float magnitude = direction.magnitude;
		direction.y = 0.0f;
		direction = direction.normalized;
		
		scrollRotation.SetLookRotation(direction);
		
		
		direction = direction * magnitude;
	
		var bullet = PoolManager.Create(prefab, position, scrollRotation);
		if(bullet)
		{
			bullet.projectedByPlayer = IsPlayerWeapon();
			bullet.gameObject.SetActive(true);
			
			bullet.Damage = GetBulletDamage();
			// Non-player bullets are scaled by the camera distance divided by the camera height.
			// With a height of 10 and a distance of 20, the speed doubles.
			float posDist = (GameCamera.CameraPosition - position).magnitude;
			Vector3 finalDir = direction;
			
			if (IsPlayerWeapon())
			{
				// Player bullets keep the flat direction unscaled and take no part in scrolling.
				bullet.scrollSpeedModifier = 0.0f;
			}
			else if (inheritScrollSpeed)
			{
				bullet.scrollSpeedModifier = 1.0f;
				finalDir = direction * (1 / (GameCamera.CameraPosition.y / posDist));
			}
			else
			{
				finalDir = direction * (1 / (GameCamera.CameraPosition.y / posDist));
			}
			
			bullet.SetSpeed(finalDir);
			bullet.Init();
			
			// onFireFxIdx counts from 1, with 0 meaning no effect, so one is subtracted for
			// FXManager.
			if(prefab.onFireFxIdx > 0)
				TSingleton<FXManager>.singleton.FireFX(prefab.onFireFxIdx-1, scrollPosition, bullet.Rotation);
		}
		return bullet;
	}
	
	public virtual bool IsPlayerWeapon()
	{
		return false;
	}
	
	public virtual float GetBulletDamage()
	{
		return 0.0f;
	}
	
	protected virtual void EvGameOver()
	{
		enabled = false;
	}
	
	protected virtual void EvGameCompleted()
	{
		enabled = false;
	}
	
}
