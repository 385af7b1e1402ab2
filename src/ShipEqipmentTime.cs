/*
 * Returns an upgrade time for an upgrade index by interpolating linearly between the configured
 * level times. It maps the index exactly as the price indexer does: the index plus one is split
 * into a segment and a fraction by _MaxUpgradeVal.
 */
using UnityEngine;

public class ShipEqipmentTime : MonoBehaviour
{
    public int _ActivationTime;
	public int[] _LvlUpgradeTime;
    public int _ActivationGetNow = 1;
	
	
    public int LvlUpgradeTime(int nIndex)
    {
        int nResult = 0;

        int nUpgradeLvlMax = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
        int maxIndex = _LvlUpgradeTime.Length - 1;
        nIndex = Mathf.Clamp(nIndex + 1, 0, maxIndex * nUpgradeLvlMax);

        int startIndx = nIndex / nUpgradeLvlMax;
        // At the top of the range, end is clamped to start and the fraction is zero, so the last
        // entry is returned unchanged.
        int endIndx = Mathf.Clamp(startIndx + 1, 0, maxIndex);

        nIndex = nIndex % nUpgradeLvlMax;
		
        float fT = Mathf.Clamp01((float)nIndex / (float)nUpgradeLvlMax);

        nResult = Mathf.RoundToInt(Mathf.Lerp(_LvlUpgradeTime[startIndx], _LvlUpgradeTime[endIndx], fT));

        return nResult;
    }
}
