/*
 * Player weapon that fires two parallel bullets on each Fire call. Above level 30 it also fires a
 * pair of angled side bullets on its own timer in LateUpdate. SetLevel blends neighbouring
 * _WeaponLevels entries by the upgrade fractions. It writes the results into the
 * CurrentWeaponLevel object and the cached speed, scale, damage and rotation fields that both
 * firing paths read. With inheritRotation off, both paths aim along a fixed 180-degree yaw instead
 * of the transform's rotation.
 */
using UnityEngine;
using System;

public class Weapon_DoubleShot : WeaponPlayer
{
    /// <summary>
    /// One tuning entry per level. SetLevel interpolates most values between neighbouring entries,
    /// while the MinMaxScale pairs are blended by the min-max fraction within a single entry.
    /// </summary>
    [Serializable]
    public class WeaponLevel_DobleShot : WeaponPlayer.WeaponLevel
    {
        public float _Offset = 0.1f;
        public float _FireRate;
        public Vector2 _MinMaxScale;
        public float _Speed;
        public Bullet _SideBulletPrefab;
        public float _SideBulletDamage;
        public float _SideBulletFireRate;
        public float _SideBulletSpeed;
        public Vector2 _SideBulletMinMaxScale = Vector2.one;
        public float _SideBulletOffset = 0.1f;
        public float _SideBulletAngle = 15f;
    }

    /// <summary>
    /// An empty array makes SetLevel a no-op and GetMaxLevel return zero.
    /// </summary>
    public WeaponLevel_DobleShot[] _WeaponLevels;

    /// <summary>
    /// Stays null while the level is 30 or lower, which keeps LateUpdate from firing side bullets.
    /// </summary>
    private Bullet m_coSideBulletPrefab;
    private float m_fSideBulletFireTime;
    private float m_fSideBulletFireRate;
    private float m_fSideBulletDamage;
    private Vector3 m_vSideBulletSpeed;
    private Quaternion m_qLeftSideBulletRotation;
    private Quaternion m_qRightSideBulletRotation;
    private float m_fScale = 1f;
    private Vector3 m_vSpeed = Vector3.forward;
    private float m_fSideBulletScale = 1f;

    private WeaponLevel_DobleShot CurrentWeaponLevel
    {
        get { return (WeaponLevel_DobleShot)m_CurrentWeaponLevel; }
    }

	protected override void Awake ()
	{
        base.Awake();
        // Gives the weapon an instance of this subclass, so the cast in CurrentWeaponLevel
        // succeeds and SetLevel writes its blended values here rather than into the inspector
        // entries.
        m_CurrentWeaponLevel = new WeaponLevel_DobleShot();
	}

    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (m_coSideBulletPrefab != null)
        {
            m_fSideBulletFireTime += Time.deltaTime;
            // The counter is reset to zero rather than reduced, so the spacing rounds up to whole
            // frames; for example, a rate of 0.5 with 0.2-second frames fires every 0.6 seconds.
            if (m_fSideBulletFireTime >= m_fSideBulletFireRate)
            {
                m_fSideBulletFireTime = 0f;
                FireSideBullet();
            }
        }
    }

    public override void Fire()
    {
        base.Fire();

        Quaternion qRotation = m_COTransform.rotation;
        if (!inheritRotation)
            qRotation = Quaternion.Euler(0f, 180f, 0f);

        // The offset runs along the rotated right axis, so the two bullets sit at plus and minus
        // _Offset; for example, 0.1 with the 180-degree yaw gives (-0.1,0,0) and (0.1,0,0).
        Vector3 vOffset = qRotation * (Vector3.right * CurrentWeaponLevel._Offset);
        Vector3 vSpeed = qRotation * m_vSpeed;

        Bullet coBullet = CreateBullet(m_COTransform.position + vOffset, vSpeed, m_coBulletPrefab);
        // The second bullet is spawned only when the first one was created.
        if(coBullet != null)
        {
            BulletScaleAnimation coAnimation = coBullet.GetComponent<BulletScaleAnimation>();
            if(coAnimation != null)
                coAnimation.Scale = m_fScale;

            coBullet = CreateBullet(m_COTransform.position - vOffset, vSpeed, m_coBulletPrefab);
            coAnimation = coBullet.GetComponent<BulletScaleAnimation>();
            if (coAnimation != null)
                coAnimation.Scale = m_fScale;
        }
    }

    private void FireSideBullet()
    {
        Quaternion qParent = m_COTransform.rotation;
        if (!inheritRotation)
            qParent = Quaternion.Euler(0f, 180f, 0f);

        Vector3 vOffset = qParent * (Vector3.right * CurrentWeaponLevel._SideBulletOffset);

        // The side yaw is applied before the parent rotation, so the angle is measured from the
        // weapon's facing; the plus-offset bullet turns right and the minus-offset bullet turns
        // left.
        Bullet coBullet = CreateBullet(m_COTransform.position + vOffset, qParent * m_qRightSideBulletRotation * m_vSideBulletSpeed, m_coSideBulletPrefab);
        if (coBullet != null)
        {
            coBullet.Damage = m_fSideBulletDamage;
        
            BulletScaleAnimation coAnimation = coBullet.GetComponent<BulletScaleAnimation>();
            if(coAnimation != null)
                coAnimation.Scale = m_fSideBulletScale;

            coBullet = CreateBullet(m_COTransform.position - vOffset, qParent * m_qLeftSideBulletRotation * m_vSideBulletSpeed, m_coSideBulletPrefab);
            coBullet.Damage = m_fSideBulletDamage;

            coAnimation = coBullet.GetComponent<BulletScaleAnimation>();
            if (coAnimation != null)
                coAnimation.Scale = m_fSideBulletScale;
        }
    }
	
	public override void SetLevel (int level)
	{
        if (_WeaponLevels.Length > 0)
        {
            m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeDoubleShotLvl;

            base.SetLevel(level);

            // t blends the current and next entries; for example, damage 10 and 20 with t at 0.25
            // gives 12.5.
            float t = m_nCurrentWeaponUpgradeT;

            // The prefab and main bullet scale come from the base-level entry; for example,
            // _MinMaxScale (1,2) with a min-max fraction of 0.5 gives a scale of 1.5.
            WeaponLevel_DobleShot prevLevelData = _WeaponLevels[m_nBaseWeaponLevelIdx];
            SetBulletPrefab(prevLevelData._Prefab, prevLevelData._PrefabLowQuality);
            m_fScale = Mathf.Lerp(prevLevelData._MinMaxScale.x, prevLevelData._MinMaxScale.y, m_nCurrentWeaponUpgradeMinMaxT);

            WeaponLevel_DobleShot currentLevelData = _WeaponLevels[m_nCurrentWeaponLevelIdx];
            WeaponLevel_DobleShot nextLevelData = _WeaponLevels[m_nNextWeaponLevelIdx];

            CurrentWeaponLevel._Damage = Mathf.Lerp(currentLevelData._Damage, nextLevelData._Damage, t);
            CurrentWeaponLevel._FireRate = Mathf.Lerp(currentLevelData._FireRate, nextLevelData._FireRate, t);
            CurrentWeaponLevel._Speed = Mathf.Lerp(currentLevelData._Speed, nextLevelData._Speed, t);
            CurrentWeaponLevel._Offset = Mathf.Lerp(currentLevelData._Offset, nextLevelData._Offset, t);

            // At level 30 or below the prefab is cleared, which switches side fire off.
            m_coSideBulletPrefab = level > 30 ? currentLevelData._SideBulletPrefab : null;
            m_fSideBulletScale = Mathf.Lerp(currentLevelData._SideBulletMinMaxScale.x, currentLevelData._SideBulletMinMaxScale.y, m_nCurrentWeaponUpgradeMinMaxT);
            m_fSideBulletDamage = Mathf.Lerp(currentLevelData._SideBulletDamage, nextLevelData._SideBulletDamage, t);
            CurrentWeaponLevel._SideBulletFireRate = Mathf.Lerp(currentLevelData._SideBulletFireRate, nextLevelData._SideBulletFireRate, t);
            m_vSideBulletSpeed = Vector3.forward * Mathf.Lerp(currentLevelData._SideBulletSpeed, nextLevelData._SideBulletSpeed, t);
            CurrentWeaponLevel._SideBulletOffset = Mathf.Lerp(currentLevelData._SideBulletOffset, nextLevelData._SideBulletOffset, t);
            float fSideBulletAngle = Mathf.Lerp(currentLevelData._SideBulletAngle, nextLevelData._SideBulletAngle, t);
            m_qLeftSideBulletRotation = Quaternion.Euler(0f, -fSideBulletAngle, 0f);
            m_qRightSideBulletRotation = Quaternion.Euler(0f, fSideBulletAngle, 0f);

            // Cached once here so Fire needs no per-shot interpolation.
            m_vSpeed = Vector3.forward * CurrentWeaponLevel._Speed;
            m_fFireRate = CurrentWeaponLevel._FireRate;
            m_fSideBulletFireRate = CurrentWeaponLevel._SideBulletFireRate;
        }
	}

    protected override int GetMaxLevel()
    {
        return _WeaponLevels.Length;
    }
}
