/*
 * Sets the shield energy by interpolating between entries of a level table, using the same
 * level-to-index scheme as the other upgradeable equipment.
 */
using UnityEngine;

public class ShipEquipment_Shield : MonoBehaviour 
{
	[System.Serializable]
	public class ShieldLevel
	{
		public float _Energy = 1.0f;
	};
	
	public ShieldLevel[]	_ShieldLevels;	
	
	private float 			m_fEnergy = 1.0f;
	
	
	public float Energy
	{
		get { return m_fEnergy; }
	}
	
	public void SetUpgradeLvl(int nUpgradeLvl)
	{
		int nUpgradeLvlMax = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
		int nMaxIdx = _ShieldLevels.Length - 1;	
		nUpgradeLvl = Mathf.Clamp(nUpgradeLvl, 0, UpgradeManager._MaxUpgradeShieldLvl);
		// With _MaxUpgradeVal 10 and level 25, the energy is 50% of the way from entry 2 to entry
		// 3, or just entry 2 when it is the last one.
		int nIdx0 = nUpgradeLvl / nUpgradeLvlMax;
		
		int nIdx1 = Mathf.Clamp(nIdx0 + 1, 0, nMaxIdx);
		float fT = (float)(nUpgradeLvl % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) / (float)nUpgradeLvlMax;
		
		m_fEnergy = Mathf.Lerp(_ShieldLevels[nIdx0]._Energy, _ShieldLevels[nIdx1]._Energy, fT);
	}
}
