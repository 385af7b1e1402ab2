/*
 * GetValue returns _RangeModificator (default 0.05). Collection runs the base card handler, then
 * raises static EventCollected.
 */
using System;

using UnityEngine;

public class CardShipExtraRescueRange : TCard
{
	public float _RangeModificator = 0.05f;
	
	public static event Action EventCollected;
	
	public override void EvCollectedCard()
	{
	    base.EvCollectedCard();		
		if (EventCollected != null) EventCollected();
	}

    public override float GetValue()
    {
        return _RangeModificator;
    }
}
