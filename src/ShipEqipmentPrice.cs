/*
 * Serves upgrade prices for one piece of ship equipment. A price set through the indexer's setter
 * for an index takes priority. Otherwise the price is interpolated between the configured level
 * prices or read straight from them. The result is halved by integer division while Promocje
 * reports a discount for this object's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipEqipmentPrice : MonoBehaviour
{
	[System.Serializable]
	public class ShipEquipmentCost
	{
		public int _Price;
		public int _Time;
		public int _GetNow;
	}
	
	public int _ActivationPrice;
	public int[] _LvlUpgradePrice;
	public bool _InterpolateValues = true;
	
	Dictionary<int, int> m_CustomPricesDictionary = new Dictionary<int, int>();
	
	
	public int ActivationPrice
	{
		get { return _ActivationPrice; }
	}
	
	
	
	public int this[int nIndex]
	{
		get
		{
			int nResult = 0;
			
			
			
			if(m_CustomPricesDictionary.ContainsKey(nIndex))
			{
				nResult = m_CustomPricesDictionary[nIndex];
			}
			else
			if(_InterpolateValues)
			{
				int nUpgradeLvlMax = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
				int maxIndex = _LvlUpgradePrice.Length - 1;
				// The index is shifted by one and split into a segment and a fraction. With
				// _MaxUpgradeVal 5 and four level prices, index 6 becomes 7, start 1, end 2 and
				// remainder 2. That gives fraction 0.4, so the price is 40% of the way from the
				// second entry to the third.
				nIndex = Mathf.Clamp(nIndex + 1, 0, maxIndex * nUpgradeLvlMax);
				
				int startIndx = nIndex / nUpgradeLvlMax;
				int endIndx = Mathf.Clamp(startIndx + 1, 0, maxIndex);
				
				nIndex = nIndex % nUpgradeLvlMax;
				
				
				float fT = Mathf.Clamp01((float)nIndex / (float)nUpgradeLvlMax);
				
				// Past the last segment, the clamps make start and end the same entry, so the
				// price stays at the final value.
				nResult = Mathf.RoundToInt(Mathf.Lerp(_LvlUpgradePrice[startIndx], _LvlUpgradePrice[endIndx], fT));
			}
			else
			{
				nResult = _LvlUpgradePrice[nIndex];
			}
			
			if(Promocje.singleton != null && Promocje.singleton.IsDiscountAvailable(name))
				return (nResult / 2);
			
			return nResult;
		}
		
		set
		{
			if(m_CustomPricesDictionary.ContainsKey(nIndex))
				m_CustomPricesDictionary[nIndex] = value;
			else
				m_CustomPricesDictionary.Add(nIndex, value);
		}
	}
	
	public bool IsDiscountAvailable
	{
		get
		{
			return Promocje.singleton != null && Promocje.singleton.IsDiscountAvailable(name);
		}
	}				
}
