 /*
  * Spawns bonus pickups, score popups and stars. Awake registers this instance as the static
  * singleton and fills two maps: bonus type to weapon type, and bonus type to prefab. While the
  * manager is enabled, every Enemy.onKilledEvent shows the enemy's points and emits its stars.
  * canPutBonus and putBonus roll against a weapon's upgrade probability, resetting it on a hit and
  * incrementing it on a miss, so the odds grow after repeated misses. On tournament stages every
  * probability is multiplied by 0.1.
  */
 using System;
using System.Collections.Generic;
using UnityEngine;

public class BonusManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so when several instances exist, the last one awakened wins.
	/// </summary>
	public static BonusManager singleton;
	
	public GameObject WeaponMissilePrefab;
	public GameObject WeaponLaserPrefab;
	public GameObject WeaponMegaBombPrefab;
	public GameObject ShieldPrefab;
	public GameObject LifePrefab;
	public GameObject MagnetPrefab;
	public GameObject EnergyShieldPrefab;
	public GameObject WeaponSingleShootPrefab;
	public GameObject WeaponDoubleShotPrefab;
	public GameObject StarPrefab;
	public GameObject Star2Prefab;
	public GameObject StarNoPointsPrefab;
	public GameObject Star2NoPointsPrefab;
	public GameObject PointsPopupPrefab;
	public GameObject Card;
#pragma warning disable 0414 // Warning: "never used" in C#
	[HideInInspector]
	 public  bool         weapon_bonuses_on_screen = false;
#pragma warning restore 0414 // Warning: "never used" in C#
	/// <summary>
	/// Only the three bonus types added to bonus2weapon go through the upgrade roll in putBonus.
	/// Every other type, including WeaponMissile, MegaBomb and the Forced variants, spawns straight
	/// from bonus2prefab. The Forced types share a prefab with their plain type.
	/// </summary>
	public Dictionary<eBonusType, eWeaponType> bonus2weapon = new Dictionary<eBonusType, eWeaponType>();    public Dictionary<eBonusType, GameObject> bonus2prefab = new Dictionary<eBonusType, GameObject>();
	
	public GameObject _SfxBonusAppears;

	/// <summary>
	/// Prefab fields are read once here, so changing them later does not change the map. A null
	/// prefab is still stored, and putBonus logs a warning for it. A type never added spawns
	/// nothing.
	/// </summary>
	void Awake()
	{
		singleton = this;
		bonus2weapon.Add(eBonusType.WeaponSingleShoot, eWeaponType.SingleShot);
		bonus2weapon.Add(eBonusType.WeaponDoubleShoot, eWeaponType.DoubleShot);
		bonus2weapon.Add(eBonusType.WeaponLaser      , eWeaponType.Laser);		bonus2prefab.Add(eBonusType.WeaponSingleShoot, WeaponSingleShootPrefab);
		bonus2prefab.Add(eBonusType.WeaponDoubleShoot, WeaponDoubleShotPrefab);
		bonus2prefab.Add(eBonusType.WeaponMissile, WeaponMissilePrefab);
		bonus2prefab.Add(eBonusType.WeaponLaser, WeaponLaserPrefab);
		bonus2prefab.Add(eBonusType.WeaponLaserForced, WeaponLaserPrefab);
		bonus2prefab.Add(eBonusType.MegaBomb, WeaponMegaBombPrefab);
		bonus2prefab.Add(eBonusType.Shield, ShieldPrefab);
		bonus2prefab.Add(eBonusType.ShieldForced, ShieldPrefab);
		bonus2prefab.Add(eBonusType.Magnet, MagnetPrefab);
		bonus2prefab.Add(eBonusType.EnergyShield, EnergyShieldPrefab);
		bonus2prefab.Add(eBonusType.Star, StarPrefab);		bonus2prefab.Add(eBonusType.Points, PointsPopupPrefab);		bonus2prefab.Add(eBonusType.Card, Card);	
	}
	
	/// <summary>
	/// The event is static, so the handler is removed in OnDisable to stop a disabled manager from
	/// still reacting to kills.
	/// </summary>
	void OnEnable()
	{
        Enemy.onKilledEvent += OnEnemyKilled;
	}
	
	void OnDisable()
	{
        Enemy.onKilledEvent -= OnEnemyKilled;
	}

	public  GameObject _BonusMarkerPrefab;
	
	/// <summary>
	/// Zero or negative points show no popup. The popup is instantiated rather than pooled, and its
	/// value is set only if it has a Popup component.
	/// </summary>
	public void ShowPoints(Vector3 vPosition, int nPoints)
	{
		if (nPoints <= 0)
			return;
		
		GameObject goPoints = (GameObject)Instantiate(PointsPopupPrefab, vPosition, Quaternion.identity);
		Popup popup = goPoints.GetComponent<Popup>();
		if (popup != null)
		{
			popup.setValue((nPoints));
		}
	}

	public void OnTournamentHumanRescued(Human human)
	{
		Vector3 vPosition = GameCamera.singleton.ClampScreenPosition(human.transform.position);
		ShowPoints(vPosition, human.Points);		
	}

    /// <summary>
    /// More than 10 stars go to EmitStarsBold, which can use big stars. For example, 12 stars take
    /// the bold path, while 10 give ten single stars.
    /// </summary>
    void OnEnemyKilled(Enemy enemies)
	{
		Vector3 vPosition = GameCamera.singleton.ClampScreenPosition(enemies.getRealPos());
		ShowPoints(vPosition, enemies.points);		
		
		if (enemies.GetStartNo() > 10)
		{
			EmitStarsBold(vPosition, enemies.GetStartNo(), enemies.bonusStarsSpread);
		}
		else
		{
			EmitStars(vPosition, enemies.GetStartNo(), enemies.bonusStarsSpread);
		}
	}

    /// <summary>
    /// Spends the star count until it reaches 0. Below 5, only single stars (worth 1) are made.
    /// From 5 up, there is a 50% chance to draw Random.Range(0, 2), which gives 0 or 1, so about
    /// 25% of picks are a big star worth 5. Because 5 is subtracted only when at least 5 are left,
    /// no ends at exactly 0. For example, 12 can go big → 7, big → 2, single → 1, single → 0.
    /// </summary>
    public void EmitStarsBold(Vector3 position,int no,float spread,bool bPoints=true)
    {
        position.y = 0.0f;
        while (no > 0)
        {       
            int type=0; //0 - klasyczna, 1 - wareczki
            if (no < 5) type = 0;
            else if (UnityEngine.Random.value > 0.5f) type = UnityEngine.Random.Range(0, 2);

            GameObject star=null;
            if (type == 0)
            {
                star = PoolManager.Create(bPoints ? StarPrefab.gameObject : StarNoPointsPrefab.gameObject, position, Quaternion.identity, PoolManager.ePoolObjectType.Bonus);
                no--;
            }
            else
            {
                star = PoolManager.Create(bPoints ? Star2Prefab.gameObject : Star2NoPointsPrefab.gameObject, position, Quaternion.identity, PoolManager.ePoolObjectType.Bonus);
                no -= 5;
            }

            // Spread is set only when both the pooled object and its Bonus component exist.
            if (star)
            {
                Bonus bonus = star.GetComponent<Bonus>();
                if (bonus) bonus.Spread = spread;
            }
        }
    }

    /// <summary>
    /// One single star per count, all at the same flattened position. A count of 0 emits none.
    /// </summary>
    public void EmitStars(Vector3 position,int no,float spread,bool bPoints=true)
    {
        position.y = 0.0f;
        for (int t = 0; t != no; ++t)
        {       
            GameObject star = PoolManager.Create(bPoints ? StarPrefab.gameObject : StarNoPointsPrefab.gameObject, position, Quaternion.identity, PoolManager.ePoolObjectType.Bonus);
            Bonus _star = star.GetComponent<Bonus>();
            if (_star) _star.Spread = spread;
        }
    }
	
	void OnCollectedEvent(GameObject bonus_object)
	{

    }
	
	void DebugUpgrade(GameObject upgrade)
	{
	}
	
	/// <summary>
	/// Returns true only for a weapon-mapped type whose weapon is not fully upgraded and whose roll
	/// succeeds. A hit resets that weapon's probability. A miss, or a weapon already at max
	/// upgrade, increments it. Other types return false and change nothing. putBonus rolls again on
	/// its own.
	/// </summary>
	public bool canPutBonus(eBonusType bonus)
	{
		bool can_put_bonus = false;
        
        float rnd = UnityEngine.Random.value;        WeaponPlayer upgrade = null;
        if (bonus2weapon.ContainsKey(bonus))
        {            upgrade = Player.singleton.GetWeaponOfType(bonus2weapon[bonus]);
        }
		
        // For example, an upgrade probability of 0.3 becomes 0.03 on a tournament stage.
        float bonus_weak_multiplier = 1;		if (GameSettings.IsSelectedTournamentStage)
			bonus_weak_multiplier = 0.1f;
		
        if (upgrade != null)
        {
          if ((!upgrade.isMaxUpgrade()) && (rnd < upgrade.getUpgradeProbability() * bonus_weak_multiplier))
          {
            can_put_bonus = true;
            upgrade.resetUpgradeProbability();
          }
          else
          {
			  upgrade.incrementUpgradeProbability();
          }
        }
		
		return can_put_bonus;
	}
	
	/// <summary>
	/// Clamps the position to the screen, then applies per-type gates. after_dead skips the Card
	/// gate and the weapon roll, and also mutes the appear sound. bForced skips only the weapon
	/// roll. OverrideWygaszaniaPredkosci is copied to the spawned Bonus's WygaszaniePredkosci.
	/// </summary>
	public void putBonus(eBonusType bonus, Vector3 position, bool after_dead = false, float OverrideWygaszaniaPredkosci = 1.0f, bool bForced = false)
    {
        float rnd = UnityEngine.Random.value;
		
		position = GameCamera.singleton.ClampScreenPosition(position);
		
		float bonus_weak_multiplier2 = 1;		if (GameSettings.IsSelectedTournamentStage)
			bonus_weak_multiplier2 = 0.1f;
		
		if (bonus == eBonusType.Shield)
		{
			// For example, with _ShieldPowerupProbability 0.5 on a tournament stage, the threshold
			// is 0.05, so a roll of 0.2 spawns no shield. A roll below the threshold falls through
			// to the direct spawn.
			if (rnd >= TSingleton<GlobalGameData>.singleton._ShieldPowerupProbability * bonus_weak_multiplier2)
				return;		}

		// A card drops only once the cards manager picks one for this stage (a card lost with the ship drops again).
		if (bonus == eBonusType.Card && !after_dead && !(TSingleton<CardsManager>.singleton.CheckIfCanSpawnCard(bonus_weak_multiplier2) && TSingleton<CardsManager>.singleton.CreateRandomCard(GameSettings.SelectedDifficulty)))
			return;

        // Non-weapon types spawn with no roll and return here. A type missing from bonus2prefab
        // does nothing, with no warning.
        if (!bonus2weapon.ContainsKey(bonus))
        {            GameObject prefabToSpawn;
            if( bonus2prefab.TryGetValue(bonus, out prefabToSpawn) )
            {
                if( prefabToSpawn )
                {
                    if (!after_dead)
                    {
                        TSingleton<SfxManager>.singleton.Play(_SfxBonusAppears);
                    }
				    GameObject bonus_object = (GameObject)Instantiate(prefabToSpawn, position, Quaternion.identity);
                    Bonus _bonus = bonus_object.GetComponent<Bonus>();
                    if (_bonus != null)
                        _bonus.WygaszaniePredkosci = OverrideWygaszaniaPredkosci;
                }
                else
                {
                    Debug.LogWarning("Powerup prefab not found: " + bonus.ToString());
                }
            }
            return;
        }               WeaponPlayer upgrade = Player.singleton.GetWeaponOfType(bonus2weapon[bonus]);
        if (upgrade == null)
        {
            Debug.LogWarning("Weapon upgrade not found: " + bonus.ToString());
            return;
        }
		
        // && binds tighter than ||, so this reads as (not maxed and roll hit) or after_dead or
        // bForced. Forced and after-death spawns also reset the weapon's probability.
        if ((!upgrade.isMaxUpgrade()) && (rnd < upgrade.getUpgradeProbability() * bonus_weak_multiplier2) ||
			(after_dead) || bForced)
        {            upgrade.resetUpgradeProbability();
            GameObject prefabToSpawn;
            if( bonus2prefab.TryGetValue( bonus, out prefabToSpawn ) )
            {
                if( prefabToSpawn )
                {
                    if( !after_dead )
                    {	
                        TSingleton<SfxManager>.singleton.Play( _SfxBonusAppears );
                    }
                    GameObject bonus_object = (GameObject)Instantiate( prefabToSpawn, position , Quaternion.identity );
			
                    Bonus _bonus = bonus_object.GetComponent<Bonus>();
                    if (_bonus != null)
                        _bonus.WygaszaniePredkosci = OverrideWygaszaniaPredkosci;
                }
                else
                {
                    Debug.LogWarning("Powerup prefab not found: " + bonus.ToString());
                }
            }
            else
            {
                Debug.LogWarning("Unknown weapon bonus: " + bonus.ToString());
            }
        }
        else
        {
		  if (upgrade)
            upgrade.incrementUpgradeProbability();
        }
	}
}
