/*
 * GetValue returns _ForceModificator (default 0.1). Collection runs the base card handler, then
 * raises static EventCollected.
 */
using System;

using UnityEngine;

public class CardLaserExtraForce : TCard
{
	public float _ForceModificator = 0.1f;

	public static event Action EventCollected;
	
	public override void EvCollectedCard()
	{
	    base.EvCollectedCard();		
		if (EventCollected != null) EventCollected();
	}
	
    public override float GetValue()
    {
        return _ForceModificator;
    }
}
