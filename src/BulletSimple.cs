/*
 * Straight-flying projectile moved in FixedUpdate by its velocity plus the camera scroll. On
 * trigger contact it damages an enemy or the player, plays a hit effect only if the target still
 * has health or shield left, and destroys itself.
 */
using UnityEngine;

public class BulletSimple : Bullet 
{
	protected override void Update()
	{
		base.Update();
	}
 
	protected override void FixedUpdate()
	{
		Position = Position + (m_vSpeed + GameCamera.ScrollSpeed * scrollSpeedModifier) * Time.fixedDeltaTime;
	}
	
	void OnTriggerEnter(Collider other)
	{
		OnHit(other);
	}

	protected override void OnHit(Collider other, Player player = null)
	{
		// Stays 0 when a player shot hits a collider without a Rigidbody, so no effect plays; a
		// Rigidbody without an Enemy gives 1.
		var shieldNorm = 0f;

		if(projectedByPlayer)
		{
		    var rb = other.attachedRigidbody;
		    
		    if(rb)
		    {
		        var enemy = rb.GetComponent<Enemy>();
		        
		        if(enemy != null)
		        {
					enemy.TakeDamage(Damage, m_COTransform.position);

					shieldNorm = enemy.health ;
		        }
				else
				{
					shieldNorm = 1.0f;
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

				shieldNorm = player.Shield;
			}
		}
		
		// The value is read after damage is applied, so a hit that brings health or shield to 0
		// plays no effect.
		if(onHitFxIdx > 0 && shieldNorm > 0f)
		{
			TSingleton<FXManager>.singleton.HitFX(onHitFxIdx - 1, this);
		}
		
		DestroyBullet();
	}

	protected override void EvGameOver()
	{
		// do nothink
	}
}
