/*
 * Bonus whose collection runs the base handler, then raises static EventLaserCollected;
 * isPrimaryWeapon returns false.
 */
using System;

using UnityEngine;

public class BonusLaser : Bonus
{	
	public static event Action<BonusLaser> EventLaserCollected;
	
	protected override void EvCollected(Player player)
    {
		base.EvCollected(player);
		if (EventLaserCollected != null) EventLaserCollected(this);
	}
	
	public override bool isPrimaryWeapon()
	{
		return false;	
	}
}
