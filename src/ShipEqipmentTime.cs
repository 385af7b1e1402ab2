using UnityEngine;

public class ShipEqipmentTime : MonoBehaviour
{
    public int _ActivationTime;
	public int[] _LvlUpgradeTime;
    public int _ActivationGetNow = 1;
	
	
    public int LvlUpgradeTime(int nIndex)
    {
        int nResult = 0;

        int uladevAmount = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
        int maxIndex = _LvlUpgradeTime.Length - 1;
        nIndex = Mathf.Clamp(nIndex + 1, 0, maxIndex * uladevAmount);

        int startIndx = nIndex / uladevAmount;
        int endIndx = Mathf.Clamp(startIndx + 1, 0, maxIndex);

        nIndex = nIndex % uladevAmount;
		
        float positionInUlademve = Mathf.Clamp01((float)nIndex / (float)uladevAmount);

        nResult = Mathf.RoundToInt(Mathf.Lerp(_LvlUpgradeTime[startIndx], _LvlUpgradeTime[endIndx], positionInUlademve));

        return nResult;
    }
}
