/*
 * Enemy laser that switches a main beam and any number of extra beams together on a timer held in
 * m_fFireTime: negative values count down the cooldown. At zero the beams turn on if the weapon is
 * inside the camera frustum, and after _FireTime seconds of visible main beam they turn off again.
 * A _FireFxSequence, when present, is restarted instead of Fire being called directly. Each
 * LateUpdate moves only the main beam onto the play plane at the first pivot, facing horizontally.
 */
using UnityEngine;

public class Weapon_HostileLaserMulti : WeaponHostile {

    public ParticleLaser _ParticleLaser;
    public ParticleLaser[] _AdditionalLasers;
    public float _FireTime = 2f;

    private AudioSource m_CoAudio;
    private Transform m_LaserTransform;
    private bool m_bLaserEnabled;

    protected override void Awake()
    {
        base.Awake();

        m_CoAudio = audio;
        m_LaserTransform = _ParticleLaser.transform;
    }

    protected override void Start()
    {
        base.Start();

        EnableLaser(false);
    }

    protected override void LateUpdate()
    {
        float t = Time.deltaTime;

        // Time pauses in the gap after m_bLaserEnabled is set but before the main particle laser
        // reports enabled, such as while the fx sequence plays.
        if(_ParticleLaser.LaserEnabled || !m_bLaserEnabled)
            m_fFireTime += t;

        if(!m_bLaserEnabled)
        {
            if(m_fFireTime >= 0)
            {
                if(GameCamera.singleton.IsInsideFrustrum(m_COTransform.position, 0f, true))
                {
                    m_bLaserEnabled = true;

                    if (_FireFxSequence)
                    {
                        _FireFxSequence.ResetSequence();
                    }
                    else
                    {
                        Fire();
                        OnFire();
                    }
                }
                else
                    m_fFireTime = -m_fFireRate;
            }
        }
        else if(_ParticleLaser.LaserEnabled && m_fFireTime >= _FireTime)
        {
            ResetRounds();
        }

        m_LaserTransform.position = GameCamera.singleton.GetMainPlanePosition(_FirePivots[0].position);

        Vector3 vDir = m_COTransform.forward;
        vDir.y = 0f;
        m_LaserTransform.rotation = Quaternion.LookRotation(vDir.normalized);
    }

    public override void SetDelay(float delay)
    {
        m_fFireTime = -delay;
    }

    public override void SetFireRate(float rate)
    {
        m_fFireRate = rate;
    }

    public void ResetRounds()
    {
        EnableLaser(false);
        m_fFireTime = -m_fFireRate;
    }

    private void EnableLaser(bool enable)
    {
        if (m_CoAudio && enable)
            m_CoAudio.Play();

        if (_ParticleLaser)
            _ParticleLaser.LaserEnabled = enable;
        // Extra lasers only follow the on/off state; their timing, position and rotation are not
        // driven here.
        foreach (ParticleLaser laser in _AdditionalLasers)
            laser.LaserEnabled = enable;
		
        m_bLaserEnabled = enable;
    }

    public override void Fire()
    {
        EnableLaser(true);

        base.Fire();
    }

    public override void Detonate()
    {
        base.Detonate();

        EnableLaser(false);
        enabled = false;
        m_COTransform.parent = TSingleton<PoolManager>.singleton.transform;
    }

    protected override void EvGameOver()
    {
        EnableLaser(false);

        base.EvGameOver();
    }

    protected override void EvGameCompleted()
    {
        EnableLaser(false);

        base.EvGameCompleted();
    }
}
