/*
 * Player weapon that fires whenever its timer elapses and TargetFound agrees, counting each shot
 * in the stage stats. SetLevel splits an overall level into a table index, the next index and a
 * fraction within the step, which UpgradeWeapon and setPower build on. Bonus created and destroyed
 * events count the pickups mapped to this weapon's type that are on stage. That count feeds
 * isMaxUpgrade and the fire-rate probability hook, while subclasses supply GetMaxLevel and the
 * fire-rate hooks.
 */
using UnityEngine;

public class WeaponPlayer : Weapon {

	[System.Serializable]
	public class WeaponLevel
	{
		public Bullet		_Prefab;
		public Bullet		_PrefabLowQuality;
		public float		_Damage = 10.0f;
	};
	
	public eWeaponType		type;
	
	[HideInInspector]
	public Player			_Player = null;
	
	protected WeaponLevel		m_CurrentWeaponLevel;
	protected int				m_nCurrentWeaponLevelIdx;
	protected int				m_nNextWeaponLevelIdx;
	protected int				m_nBaseWeaponLevelIdx;
	protected int				m_nCurrentWeaponUpgradeIdx;
	protected float				m_nCurrentWeaponUpgradeT;
	protected float				m_nCurrentWeaponUpgradeMinMaxT;
	
	protected float				m_fUpgradeProb = 0.5f;
	//Keeps trac of the probability of upgrade increment
	private float				m_fUpgradeProbIncrement = 0f;
	
	/// <summary>
	/// Starts at -1. Writes through FireRateUpgradeLevel trigger UpdateFireRateLevel.
	/// </summary>
	int 						m_nFireRateUpgradeLevel = -1;
	
	protected int m_nSpawnedPowerups = 0;
	
	protected int				m_nMaxWeaponLevel = 30;

	public 		int				FireRateUpgradeLevel 
	{
	    get 
		{
			return m_nFireRateUpgradeLevel;
		}
		
		set 
		{
			m_nFireRateUpgradeLevel = value;
			UpdateFireRateLevel();
		}
	}

	protected override void Start () 
	{
		base.Start();	
		
		Bonus.EventCreated += EvBonusCreated;
		Bonus.EventDestroyed += EvBonusDestroyed;	
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		Bonus.EventCreated -= EvBonusCreated;
		Bonus.EventDestroyed -= EvBonusDestroyed;
	}
	
	protected override void LateUpdate() 
	{
		m_fFireTime += Time.deltaTime;
		
		if(m_fFireTime >= m_fFireRate && TargetFound()) {
			m_fFireTime = 0.0f;
			Fire();
			OnFire();
		}
	}
	
	public override void Fire()
	{
		base.Fire();
		Stage.singleton._Stats_ShotsFired++;
	}
	
	protected virtual bool TargetFound()
	{
		return true;
	}
	
	public virtual void SetLevel(int level)
	{
		int	nUpgradeLvlMax = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
		int nMaxIdx = GetMaxLevel() - 1;
		
		level = Mathf.Clamp(level, -1, m_nMaxWeaponLevel);
		
		if(level >= 0)
		{
			// Example with _MaxUpgradeVal 10 and level 13: index 1, next index 2 (capped by
			// GetMaxLevel), step 3 and fraction 0.3.
			m_nCurrentWeaponLevelIdx	 = level / nUpgradeLvlMax;
			m_nNextWeaponLevelIdx		 = Mathf.Clamp(m_nCurrentWeaponLevelIdx + 1, 0, nMaxIdx);
			m_nCurrentWeaponUpgradeIdx	 = level % nUpgradeLvlMax;
			m_nCurrentWeaponUpgradeT	 = (float)m_nCurrentWeaponUpgradeIdx / (float)nUpgradeLvlMax;
			
			if(level < TSingleton<GlobalGameData>.singleton._MaxUpgradeVal)
			{
				m_nCurrentWeaponUpgradeMinMaxT = (float)level / (float)TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
			}
			else
			{
				// At level 13 this gives 2/9. At level 20 the step is 0, so the result is replaced
				// by 9, giving 9/9 = 1. A whole multiple therefore counts as the top of the
				// previous step.
				int nValNoMaxUpgrade = level % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal - 1;
				
				if(nValNoMaxUpgrade < 0)
					nValNoMaxUpgrade = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal - 1;
				
				m_nCurrentWeaponUpgradeMinMaxT = (float)nValNoMaxUpgrade / (float)(TSingleton<GlobalGameData>.singleton._MaxUpgradeVal - 1);
			}
			
			m_nBaseWeaponLevelIdx = m_nCurrentWeaponLevelIdx;
			
			// For levels such as 20, the base index steps back to 1, the table entry that was just
			// completed.
			if(level % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal == 0 && level >= TSingleton<GlobalGameData>.singleton._MaxUpgradeVal)
				m_nBaseWeaponLevelIdx--;
		}
		else
		{	
			// Level -1 means no upgrade, and UpgradeWeapon turns it into 0*max + -1 + 1 = level 0.
			m_nCurrentWeaponUpgradeIdx = -1;
			m_nCurrentWeaponLevelIdx = 0;
			m_nBaseWeaponLevelIdx = 0;
			m_nNextWeaponLevelIdx = 0;
		}
	}

	void UpgradeWeapon()
	{
		// Rebuilds the overall level from the stored index and step, for example 1*10 + 3 = 13,
		// and then moves to 14.
		int nLastActivatedLvl = ((m_nCurrentWeaponLevelIdx) * TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) + m_nCurrentWeaponUpgradeIdx;
		
		int nLvl = nLastActivatedLvl + 1;
		
		SetLevel(nLvl);
	
	}
	
	protected virtual int GetMaxLevel()
	{
		return 0;
	}
	
	virtual protected void UpdateFireRateLevel(){}

	virtual protected void UpgradeFireRateProb() {}

	public void UpgradeFireRate()
	{
		// Capped one below _MaxUpgradeVal. The setter then calls UpdateFireRateLevel.
		FireRateUpgradeLevel = Mathf.Min(FireRateUpgradeLevel + 1,  TSingleton<GlobalGameData>.singleton._MaxUpgradeVal - 1);
	}
	
	public void incrementUpgradeProbability(){
		m_fUpgradeProbIncrement += TSingleton<GlobalGameData>.singleton._FireRateUpgradeProbabilityIncrement;
	}
	
	public void resetUpgradeProbability(){
		m_fUpgradeProbIncrement = 0;
	}
	
	public virtual float getUpgradeProbability()
	{
		return m_fUpgradeProb + m_fUpgradeProbIncrement;
	}
	
	public bool isMaxUpgrade(){
		
		// Powerups of this weapon's type that are on stage but not yet collected count toward the
		// cap.
		return FireRateUpgradeLevel + m_nSpawnedPowerups >= TSingleton<GlobalGameData>.singleton._MaxUpgradeVal -1;
	}
	
	public void setPower(float new_power)
	{
		if (new_power >= 0)
		{
			// Maps a fraction to a level, for example 0.34 with a maximum of 10 gives level 3.
			// Negative values are ignored.
			int powerLevel = Mathf.RoundToInt(new_power * TSingleton<GlobalGameData>.singleton._MaxUpgradeVal);
			SetLevel(powerLevel);
		}
	}
	
	public override bool IsPlayerWeapon()
	{
		return true;
	}
	
	public override float GetBulletDamage()
	{
		return m_CurrentWeaponLevel._Damage;
	}
	
	protected void SetBulletPrefab(Bullet coBullet, Bullet coBulletLowQuality)
	{
		m_coBulletPrefab = coBullet;

		if(coBulletLowQuality != null && QualityManager._Selected != null && QualityManager._Selected._LowQualityBullets)
			m_coBulletPrefab = coBulletLowQuality;
		
	}
	
	private void EvBonusCreated(Bonus bonus)
	{
		// Only bonuses mapped to this weapon's type change the spawned count, and each change
		// calls the probability hook.
		if (BonusManager.singleton.bonus2weapon.ContainsKey(bonus.Type))
		{
			if (type == BonusManager.singleton.bonus2weapon[bonus.Type])
			{
				++m_nSpawnedPowerups;
				UpgradeFireRateProb();
			}
		}
	}
	
	private void EvBonusDestroyed(Bonus bonus)
	{
		if (BonusManager.singleton.bonus2weapon.ContainsKey(bonus.Type))
		{
			if (type == BonusManager.singleton.bonus2weapon[bonus.Type])
			{
				--m_nSpawnedPowerups;
				UpgradeFireRateProb();
			}
		}
	}
}
