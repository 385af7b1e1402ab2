/*
 * GetValue returns _ProductionSpeedModificator (default 0.05). Collection runs the base card
 * handler, then raises static EventCollected.
 */
using System;

using UnityEngine;

public class CardHangarSpeedUpProduction : TCard
{
	public float _ProductionSpeedModificator = 0.05f;
	
	public static event Action EventCollected;
	
    public override void EvCollectedCard()
	{
	    base.EvCollectedCard();		
		if (EventCollected != null) EventCollected();
	}

    public override float GetValue()
    {
        return _ProductionSpeedModificator;
    }
}
