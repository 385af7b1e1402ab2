/*
 * Continuous beam that damages visible, live enemies touching its trigger on each physics step and
 * counts its kills. TurnOn and TurnOff play the show and return animations, and Deactivate stops
 * the sound, hides the object and raises EventLaserDeactivated.
 */
using UnityEngine;
using System;

public class BulletLaser : Bullet
{
    public static event Action<BulletLaser> EventLaserDeactivated;

    public float volume;
    public ParticleSystem[] emitters;

    private SfxStage m_sfxBeam;

    private int m_nNumKilledEnemies = 0;
    public int NumKilledEnemies { get { return m_nNumKilledEnemies; } }

    protected override void Awake()
    {
        base.Awake();

        m_sfxBeam = gameObject.GetComponent<SfxStage>();

        // Clearing both flags means UpdateBullet never removes the beam for leaving the view or
        // meeting a megabomb.
        m_bDestroyByMegabomb = false;
        m_bDestroyOutsideView = false;
    }

    protected override void Start()
    {
        base.Start();

        foreach (ParticleSystem em in emitters)
            em.enableEmission = false;

        // Apply the card bonus on laser damage
        Damage *= TSingleton<CardsManager>.singleton
				.LaserForceModificator;
    }

    protected override void Update()
    {
        base.Update();

        // Applied every frame so changes to volume take effect at once.
        m_sfxBeam.SetVolume(volume);
    }

    void OnTriggerStay(Collider other)
    {
        Rigidbody rigidbody = other.attachedRigidbody;
        if (rigidbody)
        {
            Enemy e = rigidbody.GetComponent<Enemy>();
            if (e != null && e.isVisible && !e.IsDestroyed)
            {
                // Damage is a rate per second spread over physics steps, e.g. Damage 50 with a
                // 0.02 s step deals 1 per step.
                float deltaDmg = Damage * Time.fixedDeltaTime;
                e.TakeDamage(deltaDmg);

                // Counts only enemies destroyed by this beam's damage in this step.
                if (e.IsDestroyed)
                    ++m_nNumKilledEnemies;
            }
        }
    }

    public void TurnOn()
    {
        // The kill count covers one activation only.
        m_nNumKilledEnemies = 0;
        gameObject.SetActive(true);
        m_sfxBeam.Play();
        animation.Play("LaserShow");
    }

    public void TurnOff()
    {
        animation.Play("LaserGoHome");
    }

    void EnableEmitter(int index)
    {
        emitters[index].enableEmission = true;
    }

    void DisableEmitter(int index)
    {
        emitters[index].enableEmission = false;
    }

    void Deactivate()
    {
        m_sfxBeam.Stop();
        gameObject.SetActive(false);
        if (EventLaserDeactivated != null) 
            EventLaserDeactivated(this);
    }
}
