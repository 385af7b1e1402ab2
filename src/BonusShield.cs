/*
 * If the player's shield is already full (Shield01() >= 1), the collect sound is cleared before
 * the base handler runs, and _Points go to the stage with a popup. EventShieldCollected then
 * passes the player along.
 */
using System;

using UnityEngine;

public class BonusShield : Bonus
{
	public int Shields;
    public int _Points;
	
	public static event Action<BonusShield, Player> EventShieldCollected;
	
	protected override void EvCollected(Player player)
    {			
		if (player.Shield01() >= 1.0f)
		{			
            _PrefabSfxOnCollected = null;

            Stage.singleton.Points += _Points;
            BonusManager.singleton.ShowPoints(transform.position, _Points);
		}
		
		base.EvCollected(player);
		
		if (EventShieldCollected != null) EventShieldCollected(this, player);
	}
	
	public override bool isPrimaryWeapon()
	{
		return false;	
	}
}
