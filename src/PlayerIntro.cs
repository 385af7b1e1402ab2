/*
 * Intro-sequence ship with fixed upgrade levels and shield: on the intro fly-in it rebuilds its
 * magnet and re-enables itself, at start it takes input and schedules a delayed flying start, and
 * at game over it marks the intro as played and resets ship and stage selection.
 */
using UnityEngine;

public class PlayerIntro : Player
{
	int m_nIntroUpgradeLevelMegaBomb;
	int m_nIntroUpgradeLevelSingleShotFrequency = 27;
	int m_nIntroUpgradeLevelDoubleShotFrequency = 18;
	/// <summary>
	/// Levels at or below zero leave a weapon inactive, so the missile and mega bomb stay off.
	/// </summary>
	int m_nIntroUpgradeLevelMissileShotFrequency = -1;
	int m_nIntroUpgradeLevelMagnet = 15;
	
	protected override void Awake()
	{
		base.Awake();
		
		Intro.EventIntroFlyInto += EvIntroFlyInto;
		m_vFlyingIntoOffset.z = 0.0f;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		Intro.EventIntroFlyInto -= EvIntroFlyInto;
	}
	
	protected override void InitShipEquipment()
	{
		m_fCurrentMaxShield = m_fCurrentShield = 3000.0f;
		
		if (_MagnetPrefab)
		{
			// An existing magnet is destroyed first, so each fly-in replaces it rather than adding
			// another.
			if (m_COMagnet) Destroy(m_COMagnet.gameObject);
			
			m_COMagnet = (Instantiate(_MagnetPrefab)as GameObject).GetComponent<ShipEquipment_Magnet>();
			m_COMagnet.transform.parent = m_COTransform;
			m_COMagnet.transform.localPosition = Vector3.zero;
			
			m_COMagnet.SetUpgradeLvl(m_nIntroUpgradeLevelMagnet);
			m_COMagnet.Activate();
		}		
	}
	
	protected override void InitWeaponsAndShield()
	{
		m_fCurrentSpeed = _BaseSpeed * TSingleton<GlobalGameData>.singleton._MinMaxSpeedMultipier[1];
		
		weapons_dictionary[eWeaponType.Missile].gameObject.SetActive(m_nIntroUpgradeLevelMissileShotFrequency>0);
		weapons_dictionary[eWeaponType.SingleShot].gameObject.SetActive(m_nIntroUpgradeLevelSingleShotFrequency>0);
		weapons_dictionary[eWeaponType.DoubleShot].gameObject.SetActive(m_nIntroUpgradeLevelDoubleShotFrequency>0);
		weapons_dictionary[eWeaponType.MegaBomb].gameObject.SetActive(m_nIntroUpgradeLevelMegaBomb>0);
		
		// Power is level over the maximum upgrade value, e.g. 27 / max for the single shot; the
		// mega bomb gets no power set.
		weapons_dictionary[eWeaponType.SingleShot].setPower((float)m_nIntroUpgradeLevelSingleShotFrequency / TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
		weapons_dictionary[eWeaponType.DoubleShot].setPower((float)m_nIntroUpgradeLevelDoubleShotFrequency/ TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
		weapons_dictionary[eWeaponType.Missile].setPower((float)m_nIntroUpgradeLevelMissileShotFrequency/ TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
	}
	
	void EvIntroFlyInto()
	{
		_EnergyShieldPrefab = null;
		InitShipEquipment();
		enabled = true;
		current_velocity = Vector3.zero;
	}
	
	protected override void EvStartGame()
	{
		RegisterInput();
		GameInput.IsActive = true;
		// Base EvStartGame is not called here.
		Invoke("_DelayedFlyingStart", 0.5f);
	}
	protected override void EvCollectedStar(BonusStar coStar)
	{
		LaunchStarCollectedEvent(coStar, 0);
	}
	
	protected override void EvGameOver()
	{
		// These flags are set before the base game-over handling runs.
		SaveGame.IsIntroPlayed = true;
		GameSettings.SelectedShip = 0;
		GameSettings.SelectedStage = 1;
		
		Player.CleanupCollectedUpgrades();
		
		base.EvGameOver();
	}

}
