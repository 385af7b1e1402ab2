/*
 * Megabomb wave that scales its damage by a card modifier and counts the enemies its hits destroy,
 * reporting the count through EventWaveFinished when the wave ends.
 */
using UnityEngine;

/// <summary>
/// Мегабомба работает аналогично обычному волновому снаряду за исключением расчета урона.
/// </summary>
public class MegaBombWave : BulletWave
{
	#region Events
	
    public static event System.Action<int> EventWaveFinished;
	
	#endregion

	private int m_nNumEnemiesDestroyed;
	
	public override void ActivateBullet()
	{
		// The base sets Damage to _DamageOnEnter first, and the card modifier below then
		// multiplies it.
		base.ActivateBullet();
		
		// сила волны будет определяться картой
		Damage *= TSingleton<CardsManager>.singleton.MegabombForceModificator;
	}

	protected override void EvWaveFinished()
	{
		base.EvWaveFinished();
		
		if (EventWaveFinished != null)
		{
			EventWaveFinished(m_nNumEnemiesDestroyed);
		}
	}
	
	protected override void OnTriggerEnter(Collider other)
	{
		Rigidbody rb = other.attachedRigidbody;

		if(Damage > 0.0f && rb)
		{
		    Enemy m = rb.GetComponent<Enemy>();
		    // Enemies already destroyed are skipped, so each kill is counted at most once.
		    if(m && m.isVisible && !m.IsDestroyed)
			{
				m.TakeDamage(Damage);

				if(m.IsDestroyed)
				{
					m_nNumEnemiesDestroyed++;
				}
		    }
		}
	}
}
