/*
 * Enemy weapon that fires bursts of single bullets: m_fTimer counts down to the next burst, and
 * m_fFireTime spaces its _Rounds shots by _FireDeltaTime. With a _FireFxSequence, a burst waits
 * for that sequence and begins when Fire is called; otherwise ResetRounds starts it directly. Each
 * shot can turn randomly by up to half of _Spread either way.
 */
using UnityEngine;

public class Weapon_HostileSikacz : WeaponHostile
{
    public int _Rounds = 1;
    public float _FireDeltaTime = 0.1f;
    public float _Spread;

    private int m_nRound;
    private float m_fRoundTime = float.PositiveInfinity;
    private float m_fTimer = float.PositiveInfinity;

    private float m_fFireDelay;
    private bool m_bEnabled;

	protected override void Start ()
    {
        base.Start();

        m_nRound = _Rounds;
        m_fFireRate = _FireDeltaTime;
        m_bEnabled = _FireFxSequence == null;
	}
	
	protected override void LateUpdate ()
    {
        float t = Time.deltaTime;
        m_fFireTime += t;
        if (m_bEnabled && m_fFireTime >= m_fFireRate)
        {
            // A _Rounds of zero or less never ends a burst; going off-screen empties it.
            if (m_nRound > 0 || _Rounds <= 0)
            {
                m_nRound--;
                m_fFireTime = 0f;

                if(GameCamera.singleton.IsInsideFrustrum(m_COTransform.position, 0f, false))
                    FireBullet();
                else // Discard round
                    m_nRound = 0;
            }
        }
		
		m_fTimer -= t;

        if (m_fTimer <= 0f)
        {
            m_fTimer = m_fRoundTime;

            if(GameCamera.singleton.IsInsideFrustrum(m_COTransform.position, 0f, false))
            {
                if (_FireFxSequence)
                {
                    _FireFxSequence.ResetSequence();
                    m_bEnabled = false;
                    m_fTimer = float.PositiveInfinity;
                }
                else
                {
                    ResetRounds();
                    if( animOnFire )
                    {
                        OnFire();
                        SetDelay(m_fFireDelay);
                        // SetDelay just overwrote m_fTimer, so the full wait of round time plus
                        // delay is set afterwards.
                        m_fTimer = m_fRoundTime + m_fFireDelay;
                    }
                }
            }
        }
    }

    public override void SetDelay(float delay)
    {
        base.SetDelay(delay);

        m_fTimer = delay;
        m_fFireDelay = delay;
    }

    public override void SetFireRate(float rate)
    {
        m_fTimer = m_fRoundTime = rate;
    }

    public void ResetRounds()
    {
        m_fFireTime = 0f;
        m_nRound = _Rounds;
    }

    public override void Fire()
    {
        base.Fire();

        m_fTimer = m_fRoundTime;
        ResetRounds();
        m_bEnabled = true;
    }
    
    private void FireBullet()
    {
        FireSfx();

        Quaternion qDir = m_COTransform.rotation;
        if (!inheritRotation)
            qDir = Quaternion.Euler(0f, 180f, 0f);
		
        // For example, a _Spread of 30 picks a yaw between -15 and 15 degrees, added on top of the
        // weapon direction.
        if(_Spread > float.Epsilon)
            qDir = Quaternion.Euler(0f, Random.Range(-_Spread * 0.5f, _Spread * 0.5f), 0f) * qDir;

        CreateBullet(m_COTransform.position, qDir * (Vector3.forward * _BulletSpeed));
    }
}
