/*
 * GetValue returns _TimeModificator (default 0.1). Collection runs the base card handler, then
 * raises static EventCollected.
 */
using System;

using UnityEngine;

public class CardEShieldExtraTime : TCard
{
	public float	_TimeModificator=0.1f;

	public static event Action EventCollected;
	public override void EvCollectedCard()
	{
	    base.EvCollectedCard();		
		if (EventCollected != null) EventCollected();
	}
	
    public override float GetValue()
    {
        return _TimeModificator;
    }
}
