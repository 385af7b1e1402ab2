/*
 * Fires one straight bullet per shot, along the weapon's heading or along a fixed 180 degree yaw,
 * with a size that depends on the upgrade. SetLevel blends damage, fire rate and speed between the
 * configured levels. UpdateFireRateLevel then scales the fire rate by the fire-rate upgrade level,
 * and UpgradeFireRateProb reads an upgrade chance from a curve.
 */
using UnityEngine;
using System;

public class Weapon_SingleShot : WeaponPlayer
{
	[System.Serializable]
	public class WeaponLevel_SingleShot : WeaponPlayer.WeaponLevel
	{
		public float		_FireRate		= 0.0f;
		public Vector2		_MinMaxScale	= Vector2.zero;
		public float		_Speed			= 0.0f;
	}
	
	public WeaponLevel_SingleShot[]		_WeaponLevels						= null;
	
	// ==================================================
	
	public AnimationCurve				_UpgradeProbabilityCurve			= null;
	public float[]						_UpgradeProbability					= null;
	
	/// <summary>
	/// The number of steps used to sample the upgrade probability curve.
	/// </summary>
	private int							m_nUpgradeProbabilityLevels			= 10;
	
	// Runtime vars
	
	private float						m_fScale							= 1.0f;
	/// <summary>
	/// The bullet velocity, rebuilt by SetLevel from the blended speed and turned by the heading
	/// when firing.
	/// </summary>
	private Vector3						m_vSpeed							= Vector3.forward;
	
	// ==================================================
	
	private WeaponLevel_SingleShot		CurrentWeaponLevel					{ get { return (WeaponLevel_SingleShot)m_CurrentWeaponLevel; } }
	
	// ==================================================
	
	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	protected override void	Awake()
	{
		base.Awake();
		
		m_CurrentWeaponLevel = new WeaponLevel_SingleShot();
	}
	
	public override void	Fire()
	{
		base.Fire();

		Stage.singleton._Stats_SingleShotBulletsFired++;

		Quaternion qRotation = m_COTransform.rotation;
		
		if (!inheritRotation)
		{
			qRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		}

		Bullet coBullet = CreateBullet(m_COTransform.position, qRotation*m_vSpeed);
		
		if (coBullet != null)
		{
			BulletScaleAnimation coBulletScale = coBullet.GetComponent<BulletScaleAnimation>();
			
			if (coBulletScale != null)
			{
				coBulletScale.Scale = m_fScale;
			}
		}
	}
	
	/// <summary>
	/// Sets the level of the single shot.
	/// </summary>
	/// <param name="level">Level of the weapon.</param>
	public override void	SetLevel (int level)
	{
		if (_WeaponLevels.Length > 0)
		{
			m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeSingleShotLvl;
			
			base.SetLevel(level);

			float t	= m_nCurrentWeaponUpgradeT;
			
			WeaponLevel_SingleShot clBaseWeaponLevel		= _WeaponLevels[m_nBaseWeaponLevelIdx];
			WeaponLevel_SingleShot clCurrWeaponLevel		= _WeaponLevels[m_nCurrentWeaponLevelIdx];
			WeaponLevel_SingleShot clNextWeaponLevel		= _WeaponLevels[m_nNextWeaponLevelIdx];
			
			SetBulletPrefab(clBaseWeaponLevel._Prefab, clBaseWeaponLevel._PrefabLowQuality);

			// The size comes from the base level's min/max range, using a separate base-class
			// blend factor rather than t.
			m_fScale = Mathf.Lerp(clBaseWeaponLevel._MinMaxScale.x, clBaseWeaponLevel._MinMaxScale.y, m_nCurrentWeaponUpgradeMinMaxT);

			CurrentWeaponLevel._Damage = Mathf.Lerp(clCurrWeaponLevel._Damage, clNextWeaponLevel._Damage, t);

			CurrentWeaponLevel._FireRate = Mathf.Lerp(clCurrWeaponLevel._FireRate, clNextWeaponLevel._FireRate, t);
			
			CurrentWeaponLevel._Speed = Mathf.Lerp(clCurrWeaponLevel._Speed, clNextWeaponLevel._Speed, t);
			
			m_vSpeed = Vector3.forward * CurrentWeaponLevel._Speed;
			// UpdateFireRateLevel overwrites this right away with the upgrade multiplier applied.
			m_fFireRate = CurrentWeaponLevel._FireRate;
			
			UpdateFireRateLevel();
		}
	}
	
	protected override int		GetMaxLevel()
	{
		return _WeaponLevels.Length;
	}
	
	protected override void		UpdateFireRateLevel()
	{
		float fInverseMult = 1f/GlobalGameData.singleton._UpgradedFireRateMultipier;
		
		int nFireRateAlt = Mathf.Clamp(FireRateUpgradeLevel + 1, 0, 10);
		float fT = nFireRateAlt/10f;
		
		// fMult runs from 1 at step 0 down to 1/_UpgradedFireRateMultipier at step 10. With a
		// multiplier of 2 and FireRateUpgradeLevel 4, step 5 gives 1 - 0.5*0.5 = 0.75.
		float fMult = 1f - (1 - fInverseMult)*fT;
		
		m_fFireRate = CurrentWeaponLevel._FireRate*fMult;
		
		UpgradeFireRateProb();
	}
	
	protected override void	UpgradeFireRateProb()
	{
		// Spawned power-ups count toward the step, and a step of 10 or more gives zero chance.
		// With level 2 and one spawned power-up, step 4 samples the curve at 0.4.
		int nFireRateAlt = Mathf.Clamp(FireRateUpgradeLevel + 1 + m_nSpawnedPowerups, 0, m_nUpgradeProbabilityLevels);
		
		if (m_nUpgradeProbabilityLevels > 0 && nFireRateAlt <= m_nUpgradeProbabilityLevels-1)
		{
			float fProb = (float)nFireRateAlt/(float)m_nUpgradeProbabilityLevels;
			m_fUpgradeProb = _UpgradeProbabilityCurve.Evaluate(fProb);
		}
		else
		{
			m_fUpgradeProb = 0.0f;
		}
	}
	
	// ==================================================
	// Debug Methods
	
	[ContextMenu("Build Upgrade Probability Curve")]
	private void BuildUpgrProbCurve()
	{
		if (_UpgradeProbability != null && _UpgradeProbability.Length > 0)
		{
			// With ten values the keys sit from 0 to 0.9 in steps of 0.1, the same points
			// UpgradeFireRateProb samples for steps 0 to 9.
			float fGradeChunks = 1f/_UpgradeProbability.Length;
			
			_UpgradeProbabilityCurve.keys = new Keyframe[0];
			
			for (int i = 0; i < _UpgradeProbability.Length; i++)
			{
				_UpgradeProbabilityCurve.AddKey(fGradeChunks*i, _UpgradeProbability[i]);
			}
		}
	}
	
	// ==================================================	
}
