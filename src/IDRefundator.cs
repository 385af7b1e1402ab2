using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

/// <summary>
/// The player's side of the support tool's restore. DialogRefund posts a player's progress to the
/// game's server ("set_refund", under the UID the credits show); this asks the server for the
/// refund waiting for this player ("get_refund", at start and on resume) and applies it the way
/// a cloud sync does: stages, missions, upgrades and cards only ever go up, the extra stars are
/// added. A refund is applied once (its hash is kept in the secure prefs). BillingManager adds
/// it beside itself.
/// </summary>
public class IDRefundator : TSingleton<IDRefundator>
{
	public static event Action			EventRetrieveDataSuccess;
	public static event Action			EventRetrieveDataFailed;
	public static event Action<string>	EventCardFromCloud;

	private const string	DESTINATION				= "get_refund";
	private const string	PREF_APPLIED_REFUND		= "RefundApplied";

	private bool			m_bRetrieving			= false;

	//--------------------------------------------------
	// Unity
	protected override void SingletonStart()
	{
		base.SingletonStart();

		RetrieveData();
	}

	private void OnApplicationPause(bool bPause)
	{
		if (!bPause && this == singleton)
		{
			RetrieveData();
		}
	}

	//--------------------------------------------------
	// Server
	// The id the credits show and the support tool is given
	private static string PlayerUID
	{
		get
		{
			string strDeviceId = SystemInfo.deviceUniqueIdentifier;
			return SHA1.Hash("SF_" + strDeviceId).Substring(0, Mathf.Min(strDeviceId.Length, 5)).ToUpper();
		}
	}

	private void RetrieveData()
	{
		if (m_bRetrieving || !SystemManager.IsInternetConnection)
			return;

		m_bRetrieving = true;

		Hashtable ht = new Hashtable();
		ht.Add("uid", PlayerUID);
		NetTransporter.SendData(DESTINATION, Json.encode(ht), EvRetrieveDataCompleted);
	}

	// Reply: the refund data as set_refund stored it ({key: value}, or {"refund_data": "{...}"}),
	// empty when nothing waits
	private void EvRetrieveDataCompleted(bool bSuccess, string strData)
	{
		m_bRetrieving = false;

		Dictionary<string, object> vRefund = bSuccess ? Decode(strData) : null;
		if (vRefund == null || vRefund.Count == 0)
		{
			FireEventRetrieveDataFailed();
			return;
		}

		// The same refund is not applied twice
		string strHash = SHA1.HashPure(Json.encode(vRefund));
		if (PlayerPrefsWrapper.GetStringSecure(PREF_APPLIED_REFUND, string.Empty) == strHash)
		{
			FireEventRetrieveDataFailed();
			return;
		}
		PlayerPrefsWrapper.SetStringSecure(PREF_APPLIED_REFUND, strHash);

		foreach (KeyValuePair<string, object> kPair in vRefund)
		{
			try
			{
				ApplyKey(kPair.Key, Convert.ToString(kPair.Value, System.Globalization.CultureInfo.InvariantCulture));
			}
			catch (Exception e)
			{
				Debug.LogWarning("IDRefundator -> bad key " + kPair.Key + ": " + e.Message);
			}
		}

		Log("Refund applied");
		if (EventRetrieveDataSuccess != null)
			EventRetrieveDataSuccess();
	}

	private static Dictionary<string, object> Decode(string strData)
	{
		JsonObject kJson = Json.decode(strData) as JsonObject;
		if (kJson != null && kJson.ContainsKey("refund_data"))
		{
			object oInner = kJson["refund_data"];
			kJson = oInner as JsonObject ?? Json.decode(Convert.ToString(oInner)) as JsonObject;
		}
		return kJson;
	}

	//--------------------------------------------------
	// Applying (keys as DialogRefund writes them)
	private void ApplyKey(string strKey, string strValue)
	{
		// Stages and missions are plain keys and values
		if (strKey.StartsWith("Stage") && strKey.EndsWith("Status"))
		{
			RaiseInt(strKey, PlayerPrefsWrapper.ParseInt(strValue));
			return;
		}
		if (strKey.StartsWith("MIS_"))
		{
			// A mission completed in the refund is taken when not completed here (as a cloud sync)
			int nMission = PlayerPrefsWrapper.ParseInt(strValue);
			if ((nMission > 0 && PlayerPrefsWrapper.GetInt(strKey, 0) == 0) || nMission == 1)
				PlayerPrefsWrapper.SetInt(strKey, nMission);
			return;
		}

		// The rest have encrypted keys and values
		string strName = PlayerPrefsWrapper.Decrypt(strKey);
		int nValue = PlayerPrefsWrapper.ParseInt(PlayerPrefsWrapper.Decrypt(strValue), -1);

		if (strName == "ExtraStars")
		{
			if (nValue > 0)
				SaveGame.CurrentNumCollectedStars += nValue;
		}
		else if (strName.StartsWith("CCard"))
		{
			if (nValue > PlayerPrefsWrapper.GetIntSecure(strName, 0))
			{
				PlayerPrefsWrapper.SetIntSecure(strName, nValue);
				if (EventCardFromCloud != null)
					EventCardFromCloud(strName);
			}
		}
		else
		{
			ApplyUpgrade(strName, nValue);
		}
	}

	private static void RaiseInt(string strKey, int nValue)
	{
		if (nValue > PlayerPrefsWrapper.GetInt(strKey, 0))
			PlayerPrefsWrapper.SetInt(strKey, nValue);
	}

	private static void ApplyUpgrade(string strName, int nValue)
	{
		int nDefault = (strName == "UShield" || strName == "USingle") ? 0 : -1;
		if (nValue <= PlayerPrefsWrapper.GetIntSecure(strName, nDefault))
			return;

		switch (strName)
		{
			case "UShield":		StopProduction("Shield");		SaveGame.UpgradeLevelShield = nValue;				break;
			case "USingle":		StopProduction("SingleShot");	SaveGame.UpgradeLevelSingleShotFrequency = nValue;	break;
			case "UDouble":		StopProduction("DoubleShot");	SaveGame.UpgradeLevelDoubleShotFrequency = nValue;	break;
			case "UMissile":	StopProduction("Missile");		SaveGame.UpgradeLevelMissileShotFrequency = nValue;	break;
			case "ULaser":		StopProduction("Laser");		SaveGame.UpgradeLevelLaserEnergy = nValue;			break;
			case "UEShield":	StopProduction("EnergyShield");	SaveGame.UpgradeLevelEnergyShield = nValue;			break;
			case "UMagnet":		StopProduction("Magnet");		SaveGame.UpgradeLevelMagnet = nValue;				break;
			case "UMBomb":		StopProduction("MegaBomb");		SaveGame.UpgradeLevelMegaBomb = nValue;				break;
			default:
				Debug.LogWarning("IDRefundator -> unknown key " + strName);
				break;
		}
	}

	// A running production of the upgrade ends, as a cloud sync ends it
	private static void StopProduction(string strUpgradeName)
	{
		if (UpgradeManager.IsSingletonCreated)
		{
			UpgradeManager.singleton.StopUpgrade(strUpgradeName);
		}
		else
		{
			PlayerPrefsWrapper.SetIntSecure(strUpgradeName + "CounterEnabled", 0);
			PlayerPrefsWrapper.SetIntSecure(strUpgradeName + "CounterCompleted", 0);
		}
	}

	private static void FireEventRetrieveDataFailed()
	{
		if (EventRetrieveDataFailed != null)
			EventRetrieveDataFailed();
	}

	[System.Diagnostics.Conditional("DEBUG_REFUND")]
	private void Log(string strLog)
	{
		Debug.Log(GetType().Name + " -> " + strLog);
	}
}
