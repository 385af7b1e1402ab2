/*
 * Base projectile: keeps a logical position, counts down its lifetime, removes itself off screen
 * and, when it has no Collider, checks sphere overlaps against players and megabomb waves by hand.
 * Awake caches the transform, Start fixes the position and trail, Init resets the timers for
 * reuse, and Update runs UpdateBullet each frame. Subclasses hook in through Init, SetSpeed, OnHit
 * and EvGameOver. DestroyBullet raises EventDestroyed, then either destroys the object with its
 * trail or returns it to PoolManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Bullet : MonoBehaviour
{
    [HideInInspector] 
    public bool projectedByPlayer;
    
    public float ttl = 1.0f;
    public float _ColliderRadius;
    public UnityEngine.GameObject trailFx;
    public int onHitFxIdx;
    public int onFireFxIdx;
    public int onTimeUpFxIdx;

    [HideInInspector] public float scrollSpeedModifier;
    /// <summary>
    /// When true, Position reads and writes the transform directly; otherwise m_vPosition is the
    /// logical position and the transform receives its main-plane projection.
    /// </summary>
    [HideInInspector] public bool inheritScrollSpeed = false;

    private Vector3 m_vPosition = Vector3.zero;
    protected Vector3 m_vSpeed;

    private float m_fOffscreenRadius = 1;
    /// <summary>
    /// Off-screen grace time, counted only when m_fTtl is not positive; a positive lifetime instead
    /// ends at once off screen.
    /// </summary>
    protected float m_fOffscreenTtl;

    protected bool m_bDestroyOutsideView = true;
    protected bool m_bDestroyByMegabomb = true;

    private float m_fDamage;
    /// <summary>
    /// Shared by all bullets and applied in SetSpeed, so a change affects only speeds set
    /// afterwards.
    /// </summary>
    public static float speedMultiplier = 1;

    protected float m_fTtl;
    private bool m_bManualCollision;

    private Transform m_Trail;
    private Collider m_coCollider;
    protected Transform m_COTransform;

    /// <summary>
    /// Shared by every bullet; UpdateBullet tests manual-collision bullets against each entry.
    /// </summary>
    protected static List<BulletWave> m_MegabomsFired = new List<BulletWave>();

    // EVENTS
    public event Action<Bullet, bool> EventDestroyed;

    public float Damage
    {
        get { return m_fDamage; }
        set { m_fDamage = value; }
    }

    public Vector3 Position
    {
        get { return inheritScrollSpeed ? m_COTransform.position : m_vPosition; }
        set
        {
            if (inheritScrollSpeed)
                m_COTransform.position = value;
            else
            {
                m_vPosition = value;
                m_COTransform.position = GameCamera.singleton.GetMainPlanePosition(m_vPosition);
            }
        }
    }

    public Vector3 RealPosition
    {
        get { return m_COTransform.position; }
    }

    public Quaternion Rotation
    {
        get { return m_COTransform.rotation; }
        set { m_COTransform.rotation = value; }
    }

    public Collider CoCollider
    {
        get
        {
            // Cached on first use; stays null and is looked up again when there is no Collider.
            if (m_coCollider == null)
                m_coCollider = GetComponent<Collider>();

            return m_coCollider;
        }
    }

    protected virtual void Awake()
    {
        m_COTransform = transform;
    }

    protected virtual void Start()
    {
        // For non-inheriting bullets, this takes the spawn transform as the logical position and
        // reprojects it.
        Position = m_COTransform.position;

        if (trailFx)
        {
            // A trail without a parent is treated as a prefab and instantiated; otherwise the
            // existing child object is reused.
            if (!trailFx.transform.parent)
            {
                GameObject fx = ((GameObject)GameObject.Instantiate(trailFx, m_COTransform.position, m_COTransform.rotation));
                m_Trail = fx.transform;
            }
            else
                m_Trail = trailFx.transform;
            m_Trail.parent = transform;
        }

        m_fOffscreenRadius = (projectedByPlayer ? 0 : 1);

        // Bullets without a Collider use the distance checks in UpdateBullet instead of physics.
        if (!CoCollider)
            m_bManualCollision = true;
    }

    public Transform GetTrail()
    {
        return m_Trail;
    }

    protected virtual void OnDestroy() { }

    public virtual void Init()
    {
        m_fTtl = ttl;
        // Must run before each reuse; it restores lifetime and off-screen grace, and for trailed
        // bullets reactivates all children and the collider.
        m_fOffscreenTtl = projectedByPlayer ? 0.15f : 1f;

        if (m_Trail)
        {
            foreach (Transform ch in transform)
                ch.gameObject.SetActive(true);

            CoCollider.enabled = true;
        }
    }

    protected virtual void Update()
    {
        UpdateBullet();
    }

    protected virtual void FixedUpdate() { }

    protected void UpdateBullet()
    {
        bool bIsOnScreen = IsOnScreen();

        if (m_fTtl > 0)
        {
            m_fTtl -= Time.deltaTime;

            // Example: ttl 1 ends the bullet after about one second, or sooner as soon as it
            // leaves the view. onTimeUpFxIdx is one-based: 0 means no effect, and 3 plays effect
            // 2.
            if (m_fTtl <= 0 || (m_bDestroyOutsideView && !bIsOnScreen))
            {
                if (onTimeUpFxIdx > 0 && GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
                    TSingleton<FXManager>.singleton.HitFX(onTimeUpFxIdx - 1, this);
                Stage.EventGameOver -= EvGameOver;
                DestroyBullet(false);
                return;
            }
        }
        else
        {
            if (m_bDestroyOutsideView)
            {
                if (!bIsOnScreen)
                {
                    if (m_fOffscreenTtl <= 0)
                    {
                        DestroyBullet(false);
                        return;
                    }

                    if (projectedByPlayer && CoCollider != null && CoCollider.enabled)
                    {
                        // disable collider instantly, to avoid multiple trigger enter
                        CoCollider.enabled = false;
                    }

                    m_fOffscreenTtl -= Time.deltaTime;
                }
            }
        }

        if (m_bManualCollision)
        {
            // Iterates a copy so changes to _Players during the loop cannot break enumeration.
            Player[] players = Player._Players.ToArray();
            foreach (Player player in players)
            {
                if (player != null && !player.IsInvincible)
                    CheckPlayerCollision(player);
            }

            if (m_bDestroyByMegabomb)
            {
                for (int i = 0; i < m_MegabomsFired.Count; ++i)
                {
                    BulletWave megabomb = m_MegabomsFired[i];
                    // Squared distances avoid a square root: radii 0.2 and 1.3 give a threshold of
                    // 1.5 squared, 2.25.
                    float fDistance = _ColliderRadius + megabomb.BulletKillRadius;
                    fDistance *= fDistance;

                    float fCurrDist = (m_COTransform.position - megabomb.ColliderPosition).sqrMagnitude;

                    if (fCurrDist <= fDistance)
                    {
                        if (onTimeUpFxIdx > 0 && GameCamera.singleton.IsInsideFrustrum(m_COTransform.position))
                            TSingleton<FXManager>.singleton.HitFX(onTimeUpFxIdx - 1, this, doplaySounds:false);

                        DestroyBullet(false);
                        break;
                    }
                }
            }
        }
    }

    public bool IsOnScreen()
    {
        return GameCamera.singleton.IsInsideBox(m_COTransform.position, m_fOffscreenRadius);
    }

    /// <summary>
    /// Sphere overlap using squared distance; the caller already skips invincible players.
    /// </summary>
    private void CheckPlayerCollision(Player player)
    {
        if (player != null)
        {
            float fCurrDist = (m_COTransform.position - player.ColliderPosition).sqrMagnitude;
            float fDist = _ColliderRadius + player.ColliderRadius;
            fDist *= fDist;

            if (fCurrDist <= fDist)
                OnHit(player._ShipCollider, player);
        }
    }

    // VIRTUAL

    public virtual void SetSpeed(Vector3 vSpeed)
    {
        m_vSpeed = vSpeed * speedMultiplier;
    }

    public virtual void DestroyBullet(bool hit = true)
    {
        if (EventDestroyed != null)
            EventDestroyed(this, hit);

        // Only non-hit removals count as missed shots.
        if (!hit)
            Stage.singleton._Stats_ShotsMissed++;

        // A trailed bullet is destroyed and its trail detached to fade for 3 s; other bullets go
        // back to the pool.
        if (m_Trail)
        {
            m_Trail.transform.parent = transform.parent;
            Destroy(gameObject);
            Destroy(m_Trail.gameObject, 3);
        }
        else
            PoolManager.Remove(this);
    }

    public void GameOver()
    {
        EvGameOver();
    }

    /// <summary>
    /// Caps the remaining lifetime at 0.1 s, e.g. 2.5 becomes 0.1; a lifetime already at or below
    /// zero stays as it is.
    /// </summary>
    protected virtual void EvGameOver()
    {
        m_fTtl = Mathf.Min(m_fTtl, 0.1f);
    }

    /// <summary>
    /// Empty here; subclasses implement hit handling.
    /// </summary>
    protected virtual void OnHit(Collider other, Player player = null)
    {

    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;

        // Shows the manual collision radius only for bullets without a Collider.
        if (m_bManualCollision)
        {
            Vector3 pos = Application.isPlaying ? Position : transform.position;
            Gizmos.DrawWireSphere(pos, _ColliderRadius);
        }
    }

}
