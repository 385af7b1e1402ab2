/*
 * Enemy weapon that plays an optional warning sound and launches one BulletMissile from
 * m_vPosition along its facing, recording _BulletSpeed as the missile's startSpeed.
 */
using UnityEngine;

public class Weapon_HostileMissile : WeaponHostile
{
    public AudioSource  incomingAudio;
    
    public override void Fire()
    {
        base.Fire();
        
        if (incomingAudio) { incomingAudio.Play(); }
        
        Quaternion qDir = m_COTransform.rotation;
        if (!inheritRotation) { qDir = Quaternion.Euler(0f, 180f, 0f); }
        
        BulletMissile   coBullet    = (BulletMissile)CreateBullet(m_vPosition, qDir * (Vector3.forward * _BulletSpeed));
        if(coBullet != null) { coBullet.startSpeed = _BulletSpeed; }
    }
}
