using UnityEngine;

public class Catapult : MonoBehaviour
{
    #region Mutant public variables

    public bool _AimPlayer = false;
    public Vector3 _Direction = Vector3.up;
    public float _Force = 60;
    public float _Mass = 10;
    public float _Damp = 1f;
    public Vector3 _TorqueMin = new Vector3(0, 0, 0);
    public Vector3 _TorqueMax;
    public float _ExplosionRadius = 3;
    public float _ExplosionDamage = 5;

    public GameObject _DetonationFX;

    public Transform _Smoke;

    #endregion

    private Vector3 m_vVelocity = Vector3.zero;
    private Vector3 m_vAccel = Vector3.zero;
    private Vector3 m_vGravity = new Vector3(0, -9.81f, 0);

    private Vector3 m_vAngularVelocity = Vector3.zero;
    private Vector3 m_vAngularAccel = Vector3.zero;

    private Transform m_coTransform;
    private Transform CoTransform
    {
        get 
        {
            if(!m_coTransform)
            {
                m_coTransform = transform;
            }
            return m_coTransform;
        }
    }

    void Start()
    {
        Vector3 vDirection = _Direction;
        if (_AimPlayer)
        {
            // Adding _Direction three times favours the configured launch direction over the
            // player direction. For example, up plus a unit horizontal vector gives (1,3,0), which
            // normalizes to about (0.32,0.95,0), so the arc is steep.
            vDirection = (Player.singleton.Position - CoTransform.position).normalized;
            vDirection = (vDirection + _Direction * 3).normalized;

            CoTransform.rotation = Quaternion.Euler(270, 0, 0) * Quaternion.LookRotation(vDirection);
        }

        // Initial speed is _Force/_Mass, so the defaults give 60/10 = 6 units per second.
        m_vAccel = vDirection * _Force * (1.0f / _Mass);
        m_vVelocity = m_vAccel;

        Vector3 vTorque = new Vector3(Random.Range(_TorqueMin.x, _TorqueMax.x), Random.Range(_TorqueMin.y, _TorqueMax.y), Random.Range(_TorqueMin.z, _TorqueMax.z));
        // Applied through Quaternion.Euler every frame, so this is degrees per frame.
        m_vAngularVelocity = vTorque * (1.0f / _Mass);

        CoTransform.localRotation = Quaternion.Euler(Random.Range(-10f, 10f), Random.Range(-10f, 10f), Random.Range(-10f, 10f)) * CoTransform.localRotation;
    }

    void LateUpdate()
    {
        float fDeltaTime = Time.deltaTime;

        CoTransform.position += m_vVelocity * fDeltaTime;
        // Position moves before gravity is added, and gravity is scaled by _Damp.
        m_vVelocity += m_vGravity * fDeltaTime * _Damp;

        // The spin eases toward zero over about _Damp*_Mass seconds.
        m_vAngularVelocity = Vector3.SmoothDamp(m_vAngularVelocity, Vector3.zero, ref m_vAngularDampSpeed, _Damp * _Mass);

        CoTransform.localRotation *= Quaternion.Euler(m_vAngularVelocity);

        // Explodes on the way down. A straight-up launch at 6 units per second reaches -2 after
        // about 8/9.81 ≈ 0.82 s.
        if(m_vVelocity.y <= -2)
        {
            Explode();
        }
    }

    /// <summary>
    /// SmoothDamp's velocity state, which must persist between frames.
    /// </summary>
    Vector3 m_vAngularDampSpeed;

    void Explode()
    {
        // Detaching the smoke keeps its trail alive after this object is destroyed.
        _Smoke.parent = transform.parent;
        _Smoke.particleSystem.enableEmission = false;

        Vector3 vDir = Player.singleton.Position - CoTransform.position;
        vDir.y = 0;
        // Damage falls off linearly with horizontal distance. With radius 3 and damage 5, a
        // distance of 1.5 gives 2.5, and 3 or more gives 0.
        float fDist = (1 - Mathf.Clamp01(vDir.magnitude / _ExplosionRadius)) *_ExplosionDamage;
        if (fDist > float.Epsilon)
        {
            Player.singleton.TakeDamage(fDist, CoTransform.position, 0 );
        }

        Instantiate(_DetonationFX, CoTransform.position, _DetonationFX.transform.rotation);
        Destroy(this.gameObject);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // This draws _Direction as set, not the player-aimed direction.
        Gizmos.DrawRay(transform.position, _Direction * 2); 
    }
}
