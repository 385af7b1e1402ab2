// EnemyBox: a destructible crate that drops a bonus picked at random from its list.
using UnityEngine;

public class EnemyBox : Enemy
{
	public eBonusType[] _Bonuses = new eBonusType[0];	// what the crate may hold

	// Picks the crate's bonus for this run (Stage at its start, WaveLooper for each new lap).
	public void RandomizeBonus()
	{
		if (_Bonuses != null && _Bonuses.Length > 0)
		{
			SetBonus(_Bonuses[Random.Range(0, _Bonuses.Length)]);
		}
	}
}
