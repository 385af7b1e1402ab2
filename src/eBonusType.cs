/// <summary>
/// What a pick-up (Bonus) or a wave's reward is: stars and points, a card, weapon upgrades and
/// charges. Wave and Bonus hold it as an inspector field; BonusManager maps it to prefabs and
/// weapons.
/// </summary>
public enum eBonusType
{
	Star = 0,
	Star2x,
	Points,
	Card,
	WeaponSingleShoot,
	WeaponDoubleShoot,
	WeaponTripleShoot,
	WeaponLaser,
	WeaponLaserForced,
	WeaponMissile,
	MegaBomb,
	Shield,
	ShieldForced,
	EnergyShield,
	Magnet
}
