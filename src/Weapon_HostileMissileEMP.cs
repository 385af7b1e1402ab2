/*
 * Enemy weapon that fires one BulletMissileEMP per Fire call, with an optional warning sound.
 */
using UnityEngine;

public class Weapon_HostileMissileEMP : WeaponHostile {

    public AudioSource incomingAudio;
    public int _Ammo = -1;

    public override void Fire()
    {
        base.Fire();

        if (incomingAudio)
            incomingAudio.Play();

        Quaternion qDir = m_COTransform.rotation;
        if (!inheritRotation)
            qDir = Quaternion.Euler(0f, 180f, 0f);

        BulletMissileEMP coBullet = (BulletMissileEMP)CreateBullet(m_COTransform.position, qDir * (Vector3.forward * _BulletSpeed));
        if (coBullet != null)
        {
            coBullet.startSpeed = _BulletSpeed;
        }

        // An _Ammo of zero or less, including the default of -1, means unlimited shots; for
        // example, 2 allows two shots and then disables the component.
        if (_Ammo > 0)
        {
            if (--_Ammo <= 0)
                enabled = false;
        }
    }
}
