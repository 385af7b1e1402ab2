/*
 * Enemy weapon that launches one BulletMissile from each fire pivot along that pivot's own
 * rotation, ignoring inheritRotation.
 */
using UnityEngine;

public class Weapon_HostileMissileMulti : WeaponHostile {
    public AudioSource incomingAudio;
    
    public override void Fire()
    {
        base.Fire();

        if (incomingAudio)
            incomingAudio.Play();
		
        foreach(Transform t in _FirePivots)
        {
            BulletMissile coBullet = (BulletMissile)CreateBullet(t.position, t.rotation * (Vector3.forward * _BulletSpeed));
            if (coBullet != null)
            {
                // startSpeed, ttl and startDRot each get an independent random factor between 0.9
                // and 1.1 before Init is called.
                coBullet.startSpeed = _BulletSpeed * Random.Range(0.9f, 1.1f);
                coBullet.ttl *= Random.Range(0.9f, 1.1f);
                coBullet.startDRot *= Random.Range(0.9f, 1.1f);
                coBullet.Init();
            }
        }
    }
}
