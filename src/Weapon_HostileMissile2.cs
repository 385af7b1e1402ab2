/*
 * Enemy weapon that launches two BulletMissiles side by side, at minus and plus _Offset along the
 * weapon's rotated right axis, with the same forward velocity and startSpeed.
 */
using UnityEngine;

public class Weapon_HostileMissile2 : WeaponHostile
{
	public float _Offset;

    protected override void Start()
    {
        base.Start();

        // When the prefab is set, the default speed is taken from the missile prefab's endSpeed.
        BulletMissile coBulletMissile = (BulletMissile)_BulletPrefab;
        if(coBulletMissile)
            m_fDefaultSpeed = coBulletMissile.endSpeed;
    }

    public override void Fire()
    {
        base.Fire();

        Quaternion qDir = m_COTransform.rotation;
        if(!inheritRotation)
            qDir = Quaternion.Euler(0f, 180f, 0f);

        Vector3 vOffset = Vector3.right * _Offset;

        BulletMissile coBullet = (BulletMissile)CreateBullet(m_COTransform.position - qDir * vOffset, qDir * (Vector3.forward * _BulletSpeed));
        if (coBullet != null)
        {
            coBullet.startSpeed = _BulletSpeed;
        }

        coBullet = (BulletMissile)CreateBullet(m_COTransform.position + qDir * vOffset, qDir * (Vector3.forward * _BulletSpeed));
        if (coBullet != null)
        {
            coBullet.startSpeed = _BulletSpeed;
        }
    }
}
