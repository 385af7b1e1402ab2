/*
 * Declares a player weapon that adds nothing to WeaponPlayer.
 */
using UnityEngine;

public class Weapon_TrippleShot : WeaponPlayer
{
}
