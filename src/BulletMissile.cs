/*
 * Homing missile that steers in the horizontal plane toward a target and speeds up or slows down
 * toward a top speed. Init picks the target: the player for enemy-fired missiles, nothing yet for
 * player-fired ones. Each Update counts down the tracking window and lets TrackTarget rotate and
 * rescale m_vSpeed. When there is no target it searches for enemies through FindTarget, then moves
 * the missile by that velocity plus the camera scroll and turns it to face the combined motion.
 * Any trigger contact goes through OnHit, which damages the opposing side and destroys the
 * missile.
 */
using UnityEngine;

public class BulletMissile : Bullet
{
	[HideInInspector]
	public float startSpeed;

	public float endSpeed;

	public float accel;

	public float startDRot;

	public float deltaDRot;

	public float returnDRot;

	public float maxDRot;

	public float		trackingTime		= 1.0f;

	private Transform 	target;

	private Enemy		targetEnemy;

	private float		angularSpeed;
	
	private float 	m_fAccel;

	private float 	m_fTrackingTime;

	private float 	m_fTrackingDelay;
	
	protected override void Start()
	{
		base.Start();

		// Only endSpeed is scaled by the stage multiplier; startSpeed, the lower bound of the
		// clamp in TrackTarget, is left as is.
		endSpeed *= Stage.singleton._BulletsSpeedMultipier;

		// The per-second growth factor is accel raised to the 30th power; for accel 1.02 that is
		// about 1.81, so a 0.02 s frame grows the speed by roughly 3.6 percent.
		m_fAccel = Mathf.Pow(accel, 30f);

		m_bDestroyOutsideView = false;

		if(projectedByPlayer)
			Damage *= TSingleton<CardsManager>.singleton.MissileForceModificator;
	}

	public override void Init()
	{
		base.Init();

		if(!projectedByPlayer)
		{
			target = FindPlayerTarget();
		}
		else
		{
			target = null;
		}

		// The turn rate restarts at startDRot on every Init and then ramps up in TrackTarget.
		angularSpeed = startDRot;

		m_fTrackingTime = trackingTime;
	}

	protected override void Update()
	{
		base.Update();
		
		var elapsed = Time.deltaTime;

		// Once trackingTime has run out, an enemy missile drops the player and flies straight,
		// while a player missile keeps its target.
		if(m_fTrackingTime > 0.0f)
		{
			m_fTrackingTime -= elapsed;
		}
		else
		if(!projectedByPlayer)
		{
			// Прекращаем тренсинг цели
			target = null;
		}

		TrackTarget();

		// Если у нас нет цели и мы не отслежавание, то пробуем найти новую цель
		if(!target)
		{
			// m_fTrackingDelay starts at zero, so the first frame without a target searches at
			// once, and later searches come every 0.25 s.
			m_fTrackingDelay -= elapsed;

			if(m_fTrackingDelay <= float.Epsilon)
			{
				m_fTrackingDelay = 0.25f;
				
				FindTarget();

				if(!target && projectedByPlayer)
				{
					// When a player missile finds no enemy, further searches are pushed 1000 s
					// away and m_fTtl is lowered to at most 0.5.
					m_fTrackingDelay = 1000.0f;
					
					m_fTtl = Mathf.Min(m_fTtl, 0.5f);
				}
			}
		}
		
		// The camera scroll is added only for moving and facing and is not stored in m_vSpeed, so
		// steering works on the missile's own velocity.
		var speed = m_vSpeed + GameCamera.ScrollSpeed * scrollSpeedModifier;

		Position += speed * Time.deltaTime;
		
		Rotation = Quaternion.LookRotation(speed.normalized);
	}

	private void TrackTarget()
	{
		var speedMag	= m_vSpeed.magnitude;
		var speedDir 	= m_vSpeed.normalized;

		var elapsed 	= Time.deltaTime;
		
		// An accel above 1 accelerates while below endSpeed; an accel of 1 or less decelerates
		// while above it.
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
			
			// The height difference is dropped so the missile only turns around the Y axis.
			var targetDir = targetPosition-m_COTransform.position;
			
			targetDir.y = 0;
			targetDir.Normalize();
			
			// The dot with the missile's right axis is positive when the target is on its right,
			// which makes angle negative, and the positive Y rotation then turns the velocity
			// right. Within float.Epsilon of straight ahead, no turn is made.
			var angle = -Vector3.Dot(targetDir, m_COTransform.right);
			
			if (angle < -float.Epsilon)
			{
				// angularSpeed is in degrees per 1/60 s: at 60 frames per second the missile turns
				// angularSpeed degrees each frame.
				speedDir = Quaternion.Euler(0, angularSpeed * 60 * elapsed, 0) * speedDir;
			}
			else
			if (angle > float.Epsilon)
			{
				speedDir = Quaternion.Euler(0, -angularSpeed * 60 * elapsed, 0) * speedDir;
			}
			
			// The turn rate grows by deltaDRot times speedMultiplier per second, and the clamp
			// keeps it between 0 and maxDRot times speedMultiplier.
			if(angularSpeed < maxDRot * speedMultiplier)
			{
				angularSpeed += deltaDRot * speedMultiplier * elapsed;
			}
			
			angularSpeed = Mathf.Clamp(angularSpeed, 0f, maxDRot * speedMultiplier);
		}
		else
		{
			// если цель не найдена, то двигаемся прямо
		}
		
		// This clamp applies with or without a target, so speed stays between startSpeed and
		// endSpeed, both scaled by speedMultiplier.
		speedMag = Mathf.Clamp(speedMag, startSpeed * speedMultiplier, endSpeed * speedMultiplier);
		m_vSpeed = speedDir * speedMag;
	}
	
	void OnTriggerEnter(Collider other)
	{
		OnHit(other);
	}

	protected override void OnHit(Collider other, Player player = null)
	{
		// onHitFxIdx counts from one here; 0 means no effect.
		if(onHitFxIdx > 0)
		{
			TSingleton<FXManager>.singleton.HitFX(onHitFxIdx - 1, this);
		}
		
		if(projectedByPlayer)
		{
		    // Enemies are found through the collider's attached Rigidbody, so a collider without
		    // one takes no damage but still ends the missile.
		    var rb = other.attachedRigidbody;

		    if(rb)
		    {
		        var enemy = rb.GetComponent<Enemy>();

		        if(enemy != null)
		        {
					enemy.TakeDamage(Damage, m_COTransform.position);
		        }
		    }
		}
		else
		{
			if(player == null)
			{
			    player = other.gameObject.GetComponent<Player>();
			}

			if(player != null)
			{
				player.TakeBulletDamage(this);
			}
		}	
		
		// Reached on every contact, whatever was hit.
		DestroyBullet();
	}
	
	private void FindTarget()
	{
		if(projectedByPlayer)
		{
			var enemyList	= Stage.singleton.GetEnemyUnitsList();
			
			var maxDurability = 0f;
			
			foreach(var enemy in enemyList)
			{
				// Only visible enemies flagged lockByMissiles are candidates. A higher
				// _LockByMissilesPriority wins, and on equal priority the larger missile
				// durability wins. Example with no previous target: A (priority 1, durability 50)
				// is taken, B (1, 80) replaces it, C (0, 200) is rejected, so B is chosen.
				if(enemy != null && enemy.isVisible && enemy.lockByMissiles)
				{
					var durability = enemy.GetDurabilityForMissiles();
					
					var betterThanLastFound = false;
					
					if(targetEnemy != null)
					{
						if(enemy._LockByMissilesPriority > targetEnemy._LockByMissilesPriority)
						{
							betterThanLastFound = true; 
						}
						else
						if(enemy._LockByMissilesPriority == targetEnemy._LockByMissilesPriority && durability > maxDurability)
						{
							betterThanLastFound = true;
						}
					}
					else
					{
						betterThanLastFound = true;
					}
					
					if(betterThanLastFound)
					{
						target		= enemy.transform;
						targetEnemy	= enemy;
						
						maxDurability = enemy.GetDurabilityForMissiles();
					}
				}
			}
		}
	}
	
	private Transform FindPlayerTarget()
	{
		var player = Player.singleton;

		return player.transform;
	}
	
	void OnDrawGizmos()
	{
		if(target)
		{
			Gizmos.color = Color.red;
			
			Vector3 targetPosition = target.position;
			
			// Aims at the collider transform when the enemy has one, as TrackTarget does.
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
}
