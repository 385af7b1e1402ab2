using UnityEngine;

public class ConstantLaserDamage : MonoBehaviour
{
    public float    _Damage;
    [Range(0, 1)]
    public float    _EnergyShieldPenetration = 0;           // how much of the enemy attack hit gets through the player's energy shield

    public int      _HitFxIndex = -1;

	void OnTriggerStay(Collider other)
	{
        if (other.tag == "Player")
		{
            Player.singleton.TakeDamage(_Damage * Time.deltaTime, Player.singleton.Position, _EnergyShieldPenetration);
            if (_HitFxIndex > -1)
            {
                TSingleton<FXManager>.singleton.HitFX(_HitFxIndex, Player.singleton.Position);
            }
		}
	}
}
