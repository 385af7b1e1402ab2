/*
 * Enemy-launched EMP missile run by a small state machine. Init sets an upward velocity and the
 * LAUNCH state. Launch brings the missile back to the y = 0 plane while blending its heading
 * toward the target; once there, it snaps to the plane and switches to TRACKING. Tracking steers
 * it through TrackTarget and FindTarget and moves it along the plane with the camera scroll added.
 * Contact with an object tagged Player plays the hit effect, calls the player's
 * EnableWeapons(false, true) and destroys the missile. The stage's game-completed event plays the
 * effect and destroys it as well.
 */
using UnityEngine;

public class BulletMissileEMP : Bullet
{
	[HideInInspector]
	public float startSpeed;

	public float endSpeed;

	public float accel;

	public float startDRot;

	public float deltaDRot;

	public float returnDRot;

	public float maxDRot;

	public float		trackingTime			= 1.0f;

	private Transform 	target;

	private Enemy		targetEnemy;

	private float		angularSpeed;
	
	private float 	m_fAccel;

	private float		m_fSpeed				= 1f;

	private float 	m_fTrackingTime;

	private float 	m_fTrackingDelay;

	private EState		m_eState;

	protected override void Start()
	{
		base.Start();

		endSpeed *= Stage.singleton._BulletsSpeedMultipier;

		// Unlike the plain missile, accel is used directly as the per-second growth factor.
		m_fAccel = accel;

		// будем лететь с той же скоростью что и игрок
		inheritScrollSpeed 			= true;

		// Paired with the unsubscribe in OnDestroy, so a destroyed missile receives no later
		// callback.
		Stage.EventGameCompleted 	+= EvGameCompleted;

		m_bDestroyOutsideView 		= false;

		m_bDestroyByMegabomb 		= false;
  	}

	protected override void OnDestroy()
	{
		Stage.EventGameCompleted 	-= EvGameCompleted;
	}

	public override void Init()
	{
		base.Init();

		if(!projectedByPlayer)
		{
			// Enemy-fired EMPs home on the player from the start; player-fired ones search during
			// Tracking.
			target		= Player.singleton.transform;
		}
		else
		{
			target = null;
		}

		angularSpeed	= startDRot;

		m_fTrackingTime	= trackingTime;

		// Every Init restarts the flight at LAUNCH.
		m_eState		= EState.LAUNCH;

		// скорость вверх
		m_vSpeed		= Vector3.up * 1f;
	}

	protected enum EState
	{
		IDLE,

		LAUNCH,
		
		TRACKING,
		
		DETONATION,
	}

	protected override void Update()
	{
		base.Update();

		// Refilled on every frame after base.Update has run, so the value stays near 1000 for the
		// whole flight.
		m_fOffscreenTtl = 1000f;

		switch(m_eState)
		{
		case EState.LAUNCH:
			{
				Launch();
			}break;
		case EState.TRACKING:
			{
				Tracking();
			}break;
		// DETONATION has no behaviour of its own and leaves the missile where it is.
		case EState.DETONATION:
			{
			}break;
		case EState.IDLE:
		default:
			{
				Idle();
			}break;
		}
		
		// Position is moved inside the state methods; this line only turns the missile to face its
		// velocity plus the camera scroll.
		var speed = m_vSpeed + GameCamera.ScrollSpeed * scrollSpeedModifier;
		
		Rotation = Quaternion.LookRotation(speed.normalized);
	}

	private void Launch()
	{
		var elapsed = Time.deltaTime;

		var targetDir = m_COTransform.forward.normalized;

		var factor = 1f;

		// компенсируем локальный оффс снаряда из за фриза
		if(m_COTransform.position.y < 0f)
		{
			// factor falls by 0.2 per unit below zero: y = -2 gives 0.6 and y = -6 or lower gives
			// 0. Only y above about -0.05, or any y at or above 0, passes the 0.99 test.
			factor = 1f - Mathf.Clamp01(Mathf.Abs(m_COTransform.position.y) * 0.2f);
		}

		// почти вернулись
		if(factor > 0.99f)
		{
			// Switching here also snaps the height to 0 and levels the forward axis, so Tracking
			// starts flat on the plane.
			m_eState = EState.TRACKING;

			var pos = m_COTransform.position;

			pos.y = 0f;

			m_COTransform.position = pos;

			targetDir.y = 0f;
			targetDir.Normalize();

			// выравниваем
			m_COTransform.LookAt(m_COTransform.position + targetDir);
		}

		if(target != null)
		{
			targetDir = (target.position-m_COTransform.position).normalized;
		}

		// The heading moves 30 percent of the way from the current forward toward the target each
		// frame, which spreads the turn over several frames.
		targetDir = Vector3.Lerp(m_COTransform.forward, targetDir, 0.3f);

		if(accel > 1.0f)
		{
			if(m_fSpeed < endSpeed)
			{
				// Same growth rule as TrackTarget, but applied to m_fSpeed, which starts at 1;
				// with accel 2 and a 0.02 s frame, 1 becomes 1.04.
				m_fSpeed +=  m_fSpeed * m_fAccel * elapsed;
			}
		}
		else
		if(m_fSpeed > endSpeed)
		{
			m_fSpeed -= m_fSpeed * m_fAccel * elapsed;
		}

		m_fSpeed = Mathf.Clamp(m_fSpeed, 1f * speedMultiplier, endSpeed * speedMultiplier);

		// The move uses last frame's velocity, which on the first frame is the upward 1 set in
		// Init; the new velocity below is flattened to y = 0.
		Position += m_vSpeed * elapsed;

		// задаем новую скорость и направление
		m_vSpeed = targetDir * m_fSpeed;
		m_vSpeed.y = 0f;
	}

	private void Idle()
	{
		var speed = m_vSpeed + GameCamera.ScrollSpeed * scrollSpeedModifier;
		
		Position += speed * Time.deltaTime;
	}

	private void Tracking()
	{
		var elapsed = Time.deltaTime;

		if(m_fTrackingTime > 0.0f)
		{
			m_fTrackingTime -= elapsed;

			// When the window ends, an enemy EMP loses the player and flies straight; the timer is
			// pinned at 0 so this branch runs only once.
			if(m_fTrackingTime <= float.Epsilon)
			{
				if(!projectedByPlayer)
				{
					// Прекращаем трекинг цели
					target = null;
				}

				// отключаем трекинг но не тригерируем детонацию, так как пока будет лететь до точки призравнивания 
				// может поймать цель
				m_fTrackingTime = 0.0f;
			}
		}

		TrackTarget();

		// Если у нас нет цели и мы не отслежавание, то пробуем найти новую цель
		if(!target)
		{
			// Without a target, a search runs at once and then every 0.25 s for as long as nothing
			// is found.
			m_fTrackingDelay -= elapsed;
			
			if(m_fTrackingDelay <= float.Epsilon)
			{
				m_fTrackingDelay = 0.25f;
				
				FindTarget();
			}
		}

		// ДВИДЬ ВСЕГДА
		var speed = m_vSpeed + GameCamera.ScrollSpeed * scrollSpeedModifier;
		
		var position = Position + speed * elapsed;

		// The height is forced back to 0 every frame so the missile stays on the plane.
		position.y = 0f;

		Position = position;
	}

	private void TrackTarget()
	{
		var speedMag	= m_vSpeed.magnitude;
		var speedDir 	= m_vSpeed.normalized;

		var elapsed 	= Time.deltaTime;
		
		if(accel > 1.0f)
		{
			if(speedMag < endSpeed)
			{
				speedMag +=  speedMag * m_fAccel * elapsed;
			}
		}
		else
		if(speedMag > endSpeed)
		{
			speedMag -= speedMag * m_fAccel * elapsed;
		}

		if(target != null)
		{
			Vector3 targetPosition = target.position;
			
			if(targetEnemy != null && targetEnemy.colliderTransform)
			{
				targetPosition = targetEnemy.colliderTransform.position;
			}
			
			var targetDir = targetPosition-m_COTransform.position;
			
			targetDir.y = 0;
			targetDir.Normalize();
			
			// Same side test as the plain missile: a target on the right gives a negative value,
			// and a positive Y rotation turns right.
			var angle = -Vector3.Dot(targetDir, m_COTransform.right);
			
			if (angle < -float.Epsilon)
			{
				speedDir = Quaternion.Euler(0, angularSpeed * 60 * elapsed, 0) * speedDir;
			}
			else
			if (angle > float.Epsilon)
			{
				speedDir = Quaternion.Euler(0, -angularSpeed * 60 * elapsed, 0) * speedDir;
			}
			
			// No clamp follows here, so the rate can end one frame's step above maxDRot times
			// speedMultiplier.
			if(angularSpeed < maxDRot * speedMultiplier)
			{
				angularSpeed += deltaDRot * speedMultiplier * elapsed;
			}
		}
		else
		{
			// если цель не найдена, то двигаемся прямо
		}
		
		// Speed stays between startSpeed and endSpeed, each scaled by speedMultiplier.
		speedMag = Mathf.Clamp(speedMag, startSpeed * speedMultiplier, endSpeed * speedMultiplier);

		m_vSpeed = speedDir * speedMag;
	}
	
	void OnTriggerEnter(Collider other)
	{
		OnHit(other);
	}

	protected override void OnHit(Collider other, Player player = null)
	{
		if(projectedByPlayer)
		{
			// A player-fired EMP only logs a warning and is destroyed on any contact.
			Debug.LogWarning("TODO - EMP support for Player");

			DestroyBullet();
		}
		else
		{
			// Colliders not tagged Player are ignored, so the EMP passes through them.
			if(other.CompareTag("Player"))
			{
				if(onHitFxIdx > 0)
				{
					TSingleton<FXManager>.singleton.HitFX(onHitFxIdx - 1, this);
				}

				if(player == null)
				{
				    player = other.gameObject.GetComponent<Player>();
				}
				
				if(player != null)
				{
					player.EnableWeapons(false, true);
				}
				
				DestroyBullet();
			}
		}	
	}
	
	private void FindTarget()
	{
		if(projectedByPlayer)
		{
			var enemyList	= Stage.singleton.GetEnemyUnitsList();
			
			var maxDurability = 0f;
			
			foreach(var enemy in enemyList)
			{
				// Picks the visible enemy with the highest missile durability, with no priority or
				// lockByMissiles check. Ties keep the earlier enemy, and enemies with durability 0
				// or less are never picked.
				if(enemy != null && enemy.GetDurabilityForMissiles() > maxDurability && enemy.isVisible)
				{
					target		= enemy.transform;
					targetEnemy	= enemy;
					
					maxDurability = enemy.GetDurabilityForMissiles();
				}
			}
		}
	}
	
	void OnDrawGizmos()
	{
		if(target)
		{
			Gizmos.color = Color.red;
			
			Vector3 targetPosition = target.position;
			
			if(targetEnemy != null && targetEnemy.colliderTransform)
			{
				targetPosition = targetEnemy.colliderTransform.position;
			}
			
			Gizmos.DrawWireSphere(transform.position, 0.2f);
			
			Gizmos.DrawWireCube(targetPosition, Vector3.one * 0.5f);
			
			Gizmos.DrawLine(transform.position, targetPosition);
		}
		else
		{
			Gizmos.color = Color.green;
			
			Gizmos.DrawWireSphere(transform.position, 0.2f);
		}
	}

	/// <summary>
	/// Game over leaves the EMP in flight.
	/// </summary>
	protected override void EvGameOver()
	{
		// do nothink
	}

	private void EvGameCompleted()
	{
		// On stage completion the EMP plays its hit effect and removes itself.
		if(onHitFxIdx > 0)
		{
			TSingleton<FXManager>.singleton.HitFX(onHitFxIdx - 1, this);
		}

		DestroyBullet();
	}

	private void EvQuitGame()
	{
		// do nothink
	}
}
