/*
 * Runs the player's mega bomb. When this weapon's player presses the panel's bomb button, one bomb
 * is spent from SaveGame.CollectedNumMegaBomb and an expanding wave spawns at the player's
 * position. SetLevel blends damage, range and growth speed between the configured levels, and each
 * wave gets copies of those values. The button handler is subscribed in Awake and removed on game
 * completion, game over or destruction.
 */
using UnityEngine;
using System;

public class Weapon_MegaBomb : WeaponPlayer
{
	[System.Serializable]
	public class WeaponLevel_MegaBomb : WeaponPlayer.WeaponLevel
	{
		public float		_Range		= 0.0f;
		public float		_Speed		= 0.0f;
	}
	
	public WeaponLevel_MegaBomb[]	_WeaponLevels						= null;
	
	/// <summary>
	/// Raised after each bomb with the count that remains after the decrement.
	/// </summary>
	public static event Action<int>	EventMegaBombActivated				= null;
	
	private WeaponLevel_MegaBomb	CurrentWeaponLevel					{ get { return (WeaponLevel_MegaBomb)m_CurrentWeaponLevel; } }

	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	protected override void	Awake()
	{
		base.Awake();
		
		m_CurrentWeaponLevel = new WeaponLevel_MegaBomb();

		// ==================================================
		// Listen to Events

		BonusMegaBomb.EventMegaBombCollected += new Action<BonusMegaBomb>(EvMegaBombCollected);

		// This subscription starts in Awake, so presses are handled from load rather than from
		// game start.
		DialogGamePanel.EventBtnMegaBombPressed += new Action<int,Player>(EvBtnMegaBombPressed);
		
		// ==================================================
	}

	/// <summary>
	/// This function is called when the MonoBehaviour will be destroyed.
	/// </summary>
	protected override void	OnDestroy()
	{
		// ==================================================
		// Stop Listening to Events

		BonusMegaBomb.EventMegaBombCollected -= new Action<BonusMegaBomb>(EvMegaBombCollected);

		DialogGamePanel.EventBtnMegaBombPressed -= new Action<int,Player>(EvBtnMegaBombPressed);
		
		// ==================================================

		base.OnDestroy();
	}

	/// <summary>
	/// Sets the level of the mega bomb.
	/// </summary>
	/// <param name="level">Level of the weapon.</param>
	public override void	SetLevel (int level)
	{
		// With no configured levels nothing changes, including m_nMaxWeaponLevel.
		if (_WeaponLevels.Length > 0)
		{
			m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeMegaBombLvl;

			base.SetLevel(level);
			
			float t	= m_nCurrentWeaponUpgradeT;
			
			WeaponLevel_MegaBomb clBaseWeaponLevel		= _WeaponLevels[m_nBaseWeaponLevelIdx];
			WeaponLevel_MegaBomb clCurrWeaponLevel		= _WeaponLevels[m_nCurrentWeaponLevelIdx];
			WeaponLevel_MegaBomb clNextWeaponLevel		= _WeaponLevels[m_nNextWeaponLevelIdx];
			
			SetBulletPrefab(clBaseWeaponLevel._Prefab, clBaseWeaponLevel._PrefabLowQuality);
			
			// Each stat is blended with the same t; for example, ranges 4 and 8 with t 0.5 give a
			// range of 6.
			CurrentWeaponLevel._Damage = Mathf.Lerp(clCurrWeaponLevel._Damage, clNextWeaponLevel._Damage, t);

			CurrentWeaponLevel._Range = Mathf.Lerp(clCurrWeaponLevel._Range, clNextWeaponLevel._Range, t);

			CurrentWeaponLevel._Speed = Mathf.Lerp(clCurrWeaponLevel._Speed, clNextWeaponLevel._Speed, t);
		}
	}

	protected override int		GetMaxLevel()
	{
		return _WeaponLevels.Length;
	}

	protected override void		EvGameCompleted()
	{
		DialogGamePanel.EventBtnMegaBombPressed -= new Action<int,Player>(EvBtnMegaBombPressed);

		base.EvGameCompleted();
	}

	protected override void		EvGameOver()
	{
		DialogGamePanel.EventBtnMegaBombPressed -= new Action<int,Player>(EvBtnMegaBombPressed);

		base.EvGameOver();
	}

	private void		EvMegaBombCollected(BonusMegaBomb coMegaBomb)
	{
	}
	
	private void		EvBtnMegaBombPressed(int nTouchID, Player player)
	{
		if (_Player == player)
		{
			// With no bombs in stock the press does nothing: no Fire call, no wave and no event.
			if (SaveGame.CollectedNumMegaBomb > 0)
			{
				Fire();
				OnFire();
				
				// The check above guarantees the count is positive here, so after the decrement it
				// is zero or more.
				SaveGame.CollectedNumMegaBomb--;
				
				// The prefab's GameObject is cloned and its BulletWave component is fetched, so
				// the prefab needs that component.
				BulletWave coWave = (Instantiate(m_coBulletPrefab.gameObject) as GameObject).GetComponent<BulletWave>();
				coWave.GrowthSpeed = CurrentWeaponLevel._Speed;
				coWave.transform.position = _Player.Position;
				coWave.ActivateBullet();
				// GrowthSpeed and position are set before ActivateBullet, and Damage and Range
				// after it.
				coWave.Damage = CurrentWeaponLevel._Damage;
				coWave.Range = CurrentWeaponLevel._Range;

				if (EventMegaBombActivated != null)
					EventMegaBombActivated(SaveGame.CollectedNumMegaBomb);
			}
		}
	}

	// ==================================================
	// Debug Methods
	
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void	DebugUpdate()
	{
		if (Input.GetKeyDown(KeyCode.B))
		{
			// Editor key B sets the saved upgrade level and the bomb stock to their maximums, then
			// fires a bomb.
			SaveGame.UpgradeLevelMegaBomb		= UpgradeManager._MaxUpgradeMegaBombLvl;
			SaveGame.CollectedNumMegaBomb		= GlobalGameData.singleton._MaxNumCollectedMegaBomb;
			
			EvBtnMegaBombPressed(0, Player.singleton);
		}
	}

	// ==================================================
}
