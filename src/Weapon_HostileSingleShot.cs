/*
 * Enemy weapon that creates one bullet per Fire call at its position, moving along its facing at
 * _BulletSpeed.
 */
using UnityEngine;

public class Weapon_HostileSingleShot : WeaponHostile {

    public override void Fire()
    {
        base.Fire();

        Quaternion qDir = m_COTransform.rotation;
        if (!inheritRotation)
            qDir = Quaternion.Euler(0f, 180f, 0f);
        CreateBullet(m_COTransform.position, qDir * (Vector3.forward * _BulletSpeed));
    }
}
