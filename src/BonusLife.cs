/*
 * Bonus holding a Lifes count: collection runs the base handler, then raises static
 * EventLifeCollected; isPrimaryWeapon returns false.
 */
using System;

using UnityEngine;

public class BonusLife : Bonus
{
	public int Lifes;
	
	public static event Action<BonusLife> EventLifeCollected;
	
	protected override void EvCollected(Player player)
    {
		base.EvCollected(player);
		if (EventLifeCollected != null) EventLifeCollected(this);
	}
	
	public override bool isPrimaryWeapon()
	{
		return false;	
	}	
}
