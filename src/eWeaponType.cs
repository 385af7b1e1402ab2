/// <summary>
/// The player's weapons, the keys of Player's weapon table (WeaponPlayer.type).
/// </summary>
public enum eWeaponType
{
	SingleShot = 0,
	DoubleShot,
	Missile,
	Laser,
	MegaBomb
}
