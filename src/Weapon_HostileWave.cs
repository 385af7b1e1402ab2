/*
 * Enemy weapon with empty Fire and LateUpdate. On Detonate it plays its audio and spawns the
 * bullet prefab at its position, flagged as projected by the player with _BulletDamage.
 */
using UnityEngine;

public class Weapon_HostileWave : WeaponHostile
{
    protected override void LateUpdate ()
    {
    }
	
	public override void Fire ()
	{
	}

    public override void Detonate()
    {
        if (audio)
            audio.Play();

        Bullet bullet = Instantiate(_BulletPrefab, m_COTransform.position, Quaternion.identity) as Bullet;
        if (bullet != null)
        {
            bullet.gameObject.hideFlags = HideFlags.HideAndDontSave;
            bullet.projectedByPlayer = true;
            bullet.Damage = _BulletDamage;
        }
    }
}
