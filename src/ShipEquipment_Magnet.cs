/*
 * Pulls nearby bonus pickups toward the ship for a limited time. Bonus events keep a list of the
 * bonuses on stage. A magnet pickup or a weapons-activated event calls Activate, which loads the
 * lifetime from the current upgrade and enables the component. While the lifetime lasts, Update
 * first selects the bonuses inside the range and then moves each one toward the ship. When the
 * lifetime runs out, EvDeactivated stops the effect and raises EventMagnetDeactivated.
 * SetUpgradeLvl must run before Activate, because Activate copies its lifetime from the
 * interpolated upgrade.
 */
using UnityEngine;

public class ShipEquipment_Magnet : MonoBehaviour
{
	[System.Serializable]
	public class MagnetData
	{
		public float _Range;
		public float _Force;
		public float _LifeTime;
	}
	
	public GameObject			_PrefabFxMagnetEnabled;
	public MagnetData[] 		_Upgrades;	
	public float 				_MagnetForce = 5.0f;
	
	/// <summary>
	/// Squared pull radius, compared against squared distances so no square root is taken per
	/// bonus.
	/// </summary>
	private float 				m_fRangeSqr = 1.0f;
	/// <summary>
	/// Once SetUpgradeLvl has run, this holds the square of the upgrade's _Force, not the force
	/// itself.
	/// </summary>
	private float 				m_fForce = 1.0f;
	
	private MagnetData			m_CurrentUpgrade = null;
	
	/// <summary>
	/// Filled and emptied only by the Bonus created, collected and destroyed events, plus the
	/// pruning in CheckBonusInRange.
	/// </summary>
	private System.Collections.Generic.List<Bonus> 	m_vBonusOnStage = new System.Collections.Generic.List<Bonus>();
	private System.Collections.Generic.List<Bonus> 	m_vBonusInRange = new System.Collections.Generic.List<Bonus>();
	
	private float 								m_fLifeTime = 0.0f;
	
	private Transform 							m_COTransform = null;
	private ParticleSystem 					m_COFxMagnetEnabled = null;
	
	public bool IsActive
	{
		get	{ return m_fLifeTime > 0.0f; }
	}
	
	public static event System.Action EventMagnetActivated;
	public static event System.Action EventMagnetDeactivated;
	
	void Awake()
	{
		// A fresh MagnetData has zero fields, so calling Activate before SetUpgradeLvl gives a
		// zero lifetime and IsActive stays false.
		m_CurrentUpgrade = new MagnetData();
		
		Bonus.EventCollected += EvBonusCollected;
		Bonus.EventCreated += EvBonusCreated;
		Bonus.EventDestroyed += EvBonusDestroyed;
		Player.EventWeaponsActivated += EvWeaponsActivated;
		
		BonusMagnet.EventMagnetCollected += EvCollectedMagnet;
		
		// Update does not run until Activate enables the component.
		enabled = false;
		m_COTransform = transform;
		
		if(_PrefabFxMagnetEnabled)
		{
			m_COFxMagnetEnabled = (Instantiate(_PrefabFxMagnetEnabled) as GameObject).GetComponent<ParticleSystem>();
			m_COFxMagnetEnabled.transform.parent = m_COTransform;
			m_COFxMagnetEnabled.transform.localPosition = Vector3.zero;
		}
	}
	
	void OnDestroy()
	{
		Bonus.EventCollected -= EvBonusCollected;
		Bonus.EventCreated -= EvBonusCreated;
		BonusMagnet.EventMagnetCollected -= EvCollectedMagnet;
		Bonus.EventDestroyed -= EvBonusDestroyed;
		Player.EventWeaponsActivated -= EvWeaponsActivated;
	}
	
	void Update ()
	{
		if(m_fLifeTime <= 0.0f)
			return;
			
		CheckBonusInRange();
		UpdateBonusInRange();
		
		// The lifetime is counted down after the pull, so the final frame still moves bonuses.
		m_fLifeTime -= Time.deltaTime;
		if(m_fLifeTime <= 0.0f)
			EvDeactivated();
	}
	
	void EvBonusCollected(Bonus coBonus)
	{
		m_vBonusOnStage.Remove(coBonus);
	}
	
	void EvBonusCreated(Bonus coBonus)
	{
		m_vBonusOnStage.Add(coBonus);
	}
	
	void EvBonusDestroyed(Bonus coBonus)
	{
		m_vBonusOnStage.Remove(coBonus);
	}
	
	public void SetUpgradeLvl(int nLvl)
	{
		if(nLvl > UpgradeManager._MaxUpgradeMagnetLvl)
		{
			nLvl = Mathf.Clamp(nLvl, 0, UpgradeManager._MaxUpgradeMagnetLvl);
		}
	
		int nUpgradeLvlMax = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
		int nMaxIdx = _Upgrades.Length - 1;	
		
		nLvl = Mathf.Clamp(nLvl, 0, UpgradeManager._MaxUpgradeMagnetLvl);
		// Example with _MaxUpgradeVal 10 and level 13: nIdx0 is 1, nIdx1 is 2 (capped at the last
		// table entry) and fT is 0.3, so each stat lies 30% of the way from entry 1 to entry 2.
		int nIdx0 = nLvl / nUpgradeLvlMax;
		int nIdx1 = Mathf.Clamp(nIdx0 + 1, 0, nMaxIdx);
		
		float fT = (float)(nLvl % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) / (float)nUpgradeLvlMax;
		
		m_CurrentUpgrade._Range = Mathf.Lerp(_Upgrades[nIdx0]._Range, _Upgrades[nIdx1]._Range, fT);
		m_CurrentUpgrade._Force = Mathf.Lerp(_Upgrades[nIdx0]._Force, _Upgrades[nIdx1]._Force, fT);
		m_CurrentUpgrade._LifeTime = Mathf.Lerp(_Upgrades[nIdx0]._LifeTime, _Upgrades[nIdx1]._LifeTime, fT);
		
		m_fRangeSqr = m_CurrentUpgrade._Range * m_CurrentUpgrade._Range;
		m_fForce = m_CurrentUpgrade._Force * m_CurrentUpgrade._Force;
	}
	
	public void SetDebugUpgrade()
	{
		m_fRangeSqr = 100.0f;
		m_fForce = 12.0f;
	}
	
	public void Activate()
	{
		m_fLifeTime = m_CurrentUpgrade._LifeTime;
		enabled = true;
		
		if(m_COFxMagnetEnabled) 
			m_COFxMagnetEnabled.Play();
		
		if(EventMagnetActivated != null)
			EventMagnetActivated();
	}
	
	public void Deactivate()
	{
		// Raises the deactivation event only for a magnet that is running.
		if(m_fLifeTime > 0.0f)
			EvDeactivated();
	}
	
	void CheckBonusInRange()
	{
		// Walks backwards so that RemoveAt does not skip the next entry. Entries that test false
		// are dropped from the stage list.
		for(int i = m_vBonusOnStage.Count-1; i >= 0; i--)
		{
			if(m_vBonusOnStage[i])
			{
				if((m_vBonusOnStage[i].Position - m_COTransform.position).sqrMagnitude <= m_fRangeSqr) 
					m_vBonusInRange.Add(m_vBonusOnStage[i]);
			}
			else 
				m_vBonusOnStage.RemoveAt(i);
		}
	}
	
	void UpdateBonusInRange()
	{
		if(m_vBonusInRange.Count > 0)
		{
			for(int i = m_vBonusInRange.Count-1; i >= 0; i--)
			{
				if(m_vBonusInRange[i] && m_vBonusInRange[i].collider.enabled)
				{
					Vector3 vDir = m_COTransform.position - m_vBonusInRange[i].Position;
					 
					// The pull fades linearly from full at the ship to zero at the edge. For a
					// range of 4 (squared 16) and a bonus 2 away, the factor is 1 - 4/16 = 0.75,
					// which is then scaled by force and frame time and divided by the bonus mass.
					m_vBonusInRange[i].Position += vDir.normalized 
						* Mathf.Clamp01(1.0f - (vDir.sqrMagnitude / m_fRangeSqr))
						* m_fForce 
						* Time.deltaTime
						/ m_vBonusInRange[i]._Mass;
				}
				else
					m_vBonusInRange.RemoveAt(i);
			}
			
			// Emptied each frame so that CheckBonusInRange rebuilds it from current positions
			// without duplicate entries.
			m_vBonusInRange.Clear();
		}
		else if(m_fLifeTime <= 0.0f)
			enabled = false;
		
	}
	
	void EvDeactivated()
	{
		m_fLifeTime = 0.0f;
		m_vBonusInRange.Clear();
		
		if(m_COFxMagnetEnabled) 
			m_COFxMagnetEnabled.Stop();
		
		if(EventMagnetDeactivated != null)
			EventMagnetDeactivated();
	}
	
	void EvCollectedMagnet(BonusMagnet coBonus)
	{
		Activate();
	}
	
	void EvWeaponsActivated(bool activated, bool emp)
	{
		// An activation starts the magnet. A deactivation stops it only when emp is false, so an
		// EMP-caused deactivation leaves a running magnet alone.
		if (activated)
			Activate();
		else if(!emp)
			Deactivate();
	}
	
	// =================================================================================================================
	// DEBUG
	// =================================================================================================================
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		// The stored range is squared, so the root gives the radius to draw.
		Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(m_fRangeSqr));
	}
}
