/*
 * Runs a player laser that burns stored energy in chunks while its fire button is held. Fire
 * spends the first chunk and turns the beam on. LateUpdate drains the chunk by frame time and,
 * while the button is held and energy remains, spends the next one; otherwise it calls Stop. Every
 * change to the stored total is written to SaveGame.CollectedNumLaser, which EvStartGame reads
 * back before it rebuilds the beam and subscribes to the panel's laser buttons.
 */
using UnityEngine;
using System;

public class Weapon_Laser : WeaponPlayer
{
	[System.Serializable]
	public class WeaponLevel_Laser : WeaponPlayer.WeaponLevel
	{
		public float		_MaxEnergy = 0f;
	}
	
	public WeaponLevel_Laser[]	_WeaponLevels				= null;
	public float				_MaxEnergy					= 3.0f;
	
	public AnimationCurve		_UpgradeProbabilityCurve	= null;
	public float[]				_UpgradeProbability			= null;
	private bool				m_bIsFiring					= false;
	/// <summary>
	/// Size of one chunk. LateUpdate subtracts Time.deltaTime from it, so a chunk of 1.0 burns for
	/// one second.
	/// </summary>
	private float				m_fDeltaEnergy				= 1.0f;
	private float				m_fTotalEnergy				= 0.0f;
	/// <summary>
	/// Burn time left in the chunk in use. While this is above zero the weapon counts as firing,
	/// even after the button is released.
	/// </summary>
	private float				m_fCurrentEnergy			= 0.0f;
	private BulletLaser			m_COLaser					= null;
	
	public event Action			EventFireStarted			= null;
	public event Action			EventFireStopped			= null;

	public static event Action<Weapon_Laser>	EventLaserStarted		= null;
	public static event Action<Weapon_Laser>	EventLaserStopped		= null;
	public static event Action<Weapon_Laser> EventLaserReused		= null;
	
	public float					TotalEnergy					{ set { m_fTotalEnergy = value; } get { return m_fTotalEnergy; } }
	/// <summary>
	/// The getter also counts the burning chunk, so with total 1, current 0.5 and max 3 it returns
	/// 0.5. The setter writes only the stored total.
	/// </summary>
	public float					energyPercent				{ set { m_fTotalEnergy = Mathf.Clamp01(value)*_MaxEnergy; } get { return Mathf.Clamp01((m_fTotalEnergy + m_fCurrentEnergy)/_MaxEnergy); } }
	public bool						IsFiring					{ get { return (m_bIsFiring || m_fCurrentEnergy > 0.0f); } }
	public bool						HaveEnergy					{ get { return m_fTotalEnergy > 0.0f; } }
	
	private WeaponLevel_Laser		CurrentWeaponLevel			{ get { return (WeaponLevel_Laser)m_CurrentWeaponLevel; } }

	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	protected override void	Awake()
	{
		base.Awake();
		
		m_CurrentWeaponLevel = new WeaponLevel_Laser();
		
		SetLevel(0);

		// ==================================================
		// Listen to Events

		Stage.EventStartGame				+= new Action(EvStartGame);

		BonusLaser.EventLaserCollected		+= new Action<BonusLaser>(EvCollectedBonusLaser);

		// ==================================================
	}

	/// <summary>
	/// This function is called when the MonoBehaviour will be destroyed.
	/// </summary>
	protected override void	OnDestroy()
	{
		// ==================================================
		// Stop Listening to Events

		Stage.EventStartGame				-= new Action(EvStartGame);

		BonusLaser.EventLaserCollected		-= new Action<BonusLaser>(EvCollectedBonusLaser);

		DialogGamePanel.EventBtnLaserPressed 	-= new Action<int,Player>(EvBtnLaserPressed);
		DialogGamePanel.EventBtnLaserUp 		-= new Action<Player>(EvBtnLaserUp);

		// ==================================================

		base.OnDestroy();
	}

	/// <summary>
	/// LateUpdate is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	protected override void LateUpdate()
	{
		// ==================================================
		// Update Laser Energy
		
		if (IsFiring)
		{
			m_fCurrentEnergy-=Time.deltaTime;
			
			if (m_fCurrentEnergy <= 0)
			{
				// Chaining into the next chunk needs both stored energy and a held button; missing
				// either one ends the burn through Stop.
				if (HaveEnergy && m_bIsFiring)
				{
					// Adding keeps any overshoot below zero: with a chunk of 1.0 and current at
					// -0.02, the next chunk runs for 0.98 seconds.
					m_fCurrentEnergy += m_fDeltaEnergy;
					m_fTotalEnergy	= Mathf.Clamp(m_fTotalEnergy - m_fDeltaEnergy, 0.0f, _MaxEnergy);
					
					SaveGame.CollectedNumLaser	= Mathf.RoundToInt(m_fTotalEnergy);

					if (EventLaserReused != null)
						EventLaserReused(this);
				}
				else
				{
					Stop();
				}
			}
		}
		
		if (m_COLaser && m_COLaser.gameObject.activeSelf)
		{
			m_COLaser.Position = m_COTransform.position;
			m_COLaser.Rotation = m_COTransform.rotation;
		}
		
		// ==================================================
	}
	
	public override void		Fire()
	{
		// A new burn starts only from rest. A press while a released chunk still burns takes the
		// else branch, which resumes holding without spending energy.
		if (m_bIsFiring == false && HaveEnergy && m_fCurrentEnergy <= 0.0f)
		{
			base.Fire();

			m_bIsFiring						= true;
			m_COLaser.Position				= m_COTransform.position;
			m_COLaser.Rotation				= m_COTransform.rotation;
			m_COLaser.TurnOn();
			m_fCurrentEnergy				= m_fDeltaEnergy;
			m_fTotalEnergy					= Mathf.Clamp(m_fTotalEnergy - m_fDeltaEnergy, 0.0f, _MaxEnergy);

			SaveGame.CollectedNumLaser		= Mathf.RoundToInt(m_fTotalEnergy);

			if (EventFireStarted != null) 	EventFireStarted();
			if (EventLaserStarted != null) 	EventLaserStarted(this);
		}
		else if (m_fCurrentEnergy > 0.0f)
		{
			m_bIsFiring						= true;
		}
	}

	/// <summary>
	/// Sets the level of the Laser.
	/// </summary>
	/// <param name="level">Level of the weapon.</param>
	public override void	SetLevel (int level)
	{
		// The level indices and blend factor read below are base-class fields, read after
		// base.SetLevel runs. _WeaponLevels is indexed with no length check here, so it must hold
		// entries.
		m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeLaserLvl;
		
		base.SetLevel(level);
		
		float t	= m_nCurrentWeaponUpgradeT;
		
		WeaponLevel_Laser clBaseWeaponLevel		= _WeaponLevels[m_nBaseWeaponLevelIdx];
		WeaponLevel_Laser clCurrWeaponLevel		= _WeaponLevels[m_nCurrentWeaponLevelIdx];
		WeaponLevel_Laser clNextWeaponLevel		= _WeaponLevels[m_nNextWeaponLevelIdx];

		SetBulletPrefab(clBaseWeaponLevel._Prefab, clBaseWeaponLevel._PrefabLowQuality);

		// Mathf.Lerp clamps t to the range 0 to 1; with damages 10 and 20 and t 0.25 the result is
		// 12.5.
		CurrentWeaponLevel._Damage = Mathf.Lerp(clCurrWeaponLevel._Damage, clNextWeaponLevel._Damage, t);

		CurrentWeaponLevel._MaxEnergy = Mathf.Lerp(clCurrWeaponLevel._MaxEnergy, clNextWeaponLevel._MaxEnergy, t);
		// This replaces the inspector value, and Awake already does it through SetLevel(0).
		_MaxEnergy = CurrentWeaponLevel._MaxEnergy;

		InstantiateLaser();
	}

	protected override int		GetMaxLevel()
	{
		return _WeaponLevels.Length;
	}

	/// <summary>
	/// Stop this instance.
	/// </summary>
	public void		Stop()
	{
		m_bIsFiring			= false;
		m_COLaser.TurnOff();
		m_fCurrentEnergy	= 0f;
				
		if (EventFireStopped != null) 	EventFireStopped();
		if (EventLaserStopped != null) 	EventLaserStopped(this);
	}
	
	// ==================================================
	// Events Methods

	private void		EvBtnLaserPressed(int nTouchID, Player player)
	{
		if (_Player == player)
		{
			Fire();
			OnFire();
		}
	}

	private void		EvBtnLaserUp(Player player)
	{
		if (_Player == player)
		{
			// Only the hold flag is cleared here; LateUpdate keeps the current chunk burning and
			// calls Stop once it is used up.
			m_bIsFiring = false;
		}
	}
	
	private void		EvStartGame()
	{
		// A saved count of zero or less leaves the current total unchanged.
		if (SaveGame.CollectedNumLaser > 0)
			m_fTotalEnergy = SaveGame.CollectedNumLaser;

		InstantiateLaser();

		// Presses reach the laser only after a game has started.
		DialogGamePanel.EventBtnLaserPressed 	+= EvBtnLaserPressed;
		DialogGamePanel.EventBtnLaserUp 		+= EvBtnLaserUp;
	}

	protected override void	EvGameCompleted()
	{
		DialogGamePanel.EventBtnLaserPressed 	-= new Action<int,Player>(EvBtnLaserPressed);
		DialogGamePanel.EventBtnLaserUp 		-= new Action<Player>(EvBtnLaserUp);

		// This checks only the hold flag, so a chunk still burning after release is left for
		// LateUpdate to finish. EvGameOver checks IsFiring instead.
		if (m_bIsFiring)
		{
			Stop();
		}
	}

	protected override void	EvGameOver()
	{
		DialogGamePanel.EventBtnLaserPressed 	-= new Action<int,Player>(EvBtnLaserPressed);
		DialogGamePanel.EventBtnLaserUp 		-= new Action<Player>(EvBtnLaserUp);
		
		if (IsFiring)
		{
			Stop();
		}
	}
	
	private void		EvCollectedBonusLaser(BonusLaser coLaser)
	{
		// The full check uses energyPercent, which counts the burning chunk. With max 3, stored 2
		// and a chunk of 1 still burning, it reads full and the pickup is ignored.
		if (Player.singleton.EquippedLaser() && energyPercent < 1f)
		{
			m_fTotalEnergy	= Mathf.Clamp(m_fTotalEnergy + m_fDeltaEnergy, 0.0f, _MaxEnergy);
			SaveGame.CollectedNumLaser = Mathf.RoundToInt(m_fTotalEnergy);
		}
	}
	
	// ==================================================
	
	private void		InstantiateLaser()
	{
		// An existing beam is a clone, so it differs from the prefab reference; it is destroyed
		// and replaced by a new clone. This also picks up damage set by SetLevel.
		if (m_COLaser != m_coBulletPrefab)
		{
			if (m_COLaser != null)
			{
				Destroy(m_COLaser.gameObject);
			}
			m_COLaser = (BulletLaser)GameObject.Instantiate(m_coBulletPrefab, Vector3.zero, Quaternion.identity);
		}
		
		if (m_COLaser)
		{
			m_COLaser.projectedByPlayer = IsPlayerWeapon();
			m_COLaser.transform.rotation = m_COTransform.rotation;
			
			m_COLaser.Damage = m_CurrentWeaponLevel._Damage;
			
			m_COLaser.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Debugs the laser.
	/// </summary>
	public void		DebugLaser()
	{
		EvBtnLaserPressed(0, Player.singleton);
	}

	// ==================================================
	// Debug Methods

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void	DebugUpdate()
	{
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			EvCollectedBonusLaser(null);
		}
		else if (Input.GetKeyDown(KeyCode.Space))
		{
			EvBtnLaserPressed(0, Player.singleton);
		}
		
		if (Input.GetKeyUp(KeyCode.Space))
		{
			EvBtnLaserUp(Player.singleton);
		}
	}
	
	[ContextMenu("Build Upgrade Probability Curve")]
	private void BuildUpgrProbCurve()
	{
		if (_UpgradeProbability != null && _UpgradeProbability.Length > 0)
		{
			// Keys are spread evenly from 0. With four values they land at 0, 0.25, 0.5 and 0.75,
			// so no key sits at 1.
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
