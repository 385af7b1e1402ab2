/*
 * Fires missiles angled off the weapon's heading. A volley is one missile on alternating sides, or
 * two missiles once the level is above 30. SetLevel blends damage, speeds, turn rates and fire
 * rate between the configured levels, and FireMissile copies them onto each missile. TargetFound
 * reports whether any visible enemy can be locked by missiles.
 */
using UnityEngine;
using System.Collections.Generic;

public class Weapon_Missile : WeaponPlayer
{
	[System.Serializable]
	public class WeaponLevel_Missile : WeaponPlayer.WeaponLevel
	{
		public float			_FireRate				= 0.0f;
		public float			_StartSpeed				= 0.0f;
		public float			_EndSpeed				= 0.0f;
		public float			_AngularSpeedDelta		= 2.0f;
		public float			_AngularSpeedMax		= 9.0f;
		public float			_FireAngle				= 45.0f;
	}

	public WeaponLevel_Missile[]		_WeaponLevels					= null;
	
	private WeaponLevel_Missile			CurrentWeaponLevel				{ get { return (WeaponLevel_Missile)m_CurrentWeaponLevel; } }
	
	/// <summary>
	/// The side for the next single missile; it flips after each one.
	/// </summary>
	private bool						m_bLeftSide						= false;
	private bool						m_bBothSides					= false;

	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	protected override void	Awake()
	{
		base.Awake();
		
		m_CurrentWeaponLevel = new WeaponLevel_Missile();
	}

	public override void	Fire()
	{
		base.Fire();
		
		float fAngle	= CurrentWeaponLevel._FireAngle;
		
		Quaternion qRotation = m_COTransform.rotation;
		
		if (!inheritRotation)
		{
			// Without inherited rotation the heading is a fixed 180 degree turn about Y, which
			// points forward along world -Z.
			qRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		}
		
		if (m_bBothSides)
		{
			// The yaw is multiplied on the left, so it turns the heading about world Y. With an
			// angle of 45 the two missiles leave 90 degrees apart.
			FireMissile(Quaternion.Euler(0.0f, -fAngle, 0.0f)*qRotation);
			FireMissile(Quaternion.Euler(0.0f, fAngle, 0.0f)*qRotation);
		}
		else
		{
			if (m_bLeftSide)
			{
				FireMissile(Quaternion.Euler(0.0f, -fAngle, 0.0f)*qRotation);
			}
			else
			{
				FireMissile(Quaternion.Euler(0.0f, fAngle, 0.0f)*qRotation);
			}
			
			m_bLeftSide = !m_bLeftSide;
		}
	}
	
	private void	FireMissile(Quaternion qRotation)
	{
		// The initial velocity is the start speed along the rotated forward axis. CreateBullet may
		// return null, and the check below skips that case.
		BulletMissile coMissile = (BulletMissile)CreateBullet(m_COTransform.position, qRotation*(Vector3.forward*CurrentWeaponLevel._StartSpeed));
		
		if (coMissile != null)
		{
			coMissile.startSpeed = CurrentWeaponLevel._StartSpeed;
			coMissile.endSpeed = CurrentWeaponLevel._EndSpeed;
			coMissile.deltaDRot = coMissile.returnDRot = CurrentWeaponLevel._AngularSpeedDelta;
			coMissile.maxDRot = CurrentWeaponLevel._AngularSpeedMax;
		}
	}

	protected override bool		TargetFound()
	{
		bool bFound = false;
		
		List<Enemy> arrEnemies = Stage.singleton.GetEnemyUnitsList();
		
		foreach (Enemy coEnemy in arrEnemies)
		{
			// Stops at the first match. An empty list, or one with only null, hidden or unlockable
			// enemies, gives false.
			if (coEnemy != null && coEnemy.isVisible && coEnemy.lockByMissiles)
			{
				bFound = true;
				break;
			}
		}
		
		return bFound;
	}

	/// <summary>
	/// Sets the level of the missiles.
	/// </summary>
	/// <param name="level">Level of the weapon.</param>
	public override void	SetLevel (int level)
	{
		if (_WeaponLevels.Length > 0)
		{
			// Above level 30 each volley has two missiles at half damage, so a blended damage of
			// 40 gives two missiles of 20.
			m_bBothSides	= level > 30;
			float fMod		= m_bBothSides ? 0.5f : 1f;
			
			m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeMissileLvl;
			
			base.SetLevel(level);

			float t	= m_nCurrentWeaponUpgradeT;
			
			WeaponLevel_Missile clBaseWeaponLevel		= _WeaponLevels[m_nBaseWeaponLevelIdx];
			WeaponLevel_Missile clCurrWeaponLevel		= _WeaponLevels[m_nCurrentWeaponLevelIdx];
			WeaponLevel_Missile clNextWeaponLevel		= _WeaponLevels[m_nNextWeaponLevelIdx];
			
			SetBulletPrefab(clBaseWeaponLevel._Prefab, clBaseWeaponLevel._PrefabLowQuality);

			CurrentWeaponLevel._Damage = Mathf.Lerp(clCurrWeaponLevel._Damage, clNextWeaponLevel._Damage, t) * fMod;

			CurrentWeaponLevel._FireRate = Mathf.Lerp(clCurrWeaponLevel._FireRate, clNextWeaponLevel._FireRate, t);
			
			CurrentWeaponLevel._StartSpeed = Mathf.Lerp(clCurrWeaponLevel._StartSpeed, clNextWeaponLevel._StartSpeed, t);

			CurrentWeaponLevel._EndSpeed = Mathf.Lerp(clCurrWeaponLevel._EndSpeed, clNextWeaponLevel._EndSpeed, t);

			CurrentWeaponLevel._AngularSpeedDelta = Mathf.Lerp(clCurrWeaponLevel._AngularSpeedDelta, clNextWeaponLevel._AngularSpeedDelta, t);

			CurrentWeaponLevel._AngularSpeedMax = Mathf.Lerp(clCurrWeaponLevel._AngularSpeedMax, clNextWeaponLevel._AngularSpeedMax, t);

			// The fire angle comes from the current level alone and is not blended toward the
			// next.
			CurrentWeaponLevel._FireAngle = clCurrWeaponLevel._FireAngle;
			
			m_fFireRate = CurrentWeaponLevel._FireRate;
		}
	}
	
	protected override int		GetMaxLevel()
	{
		return _WeaponLevels.Length;
	}
}
