/*
 * Compares the running build version with game and news version numbers fetched from a server, and
 * sets flags saying whether a new-game or news dialog should show. The singleton instance starts a
 * request in Awake, and every instance does so on each resume from pause, but only while online.
 * The callback parses the JSON reply into the downloaded fields and then sets the flags. Which
 * versions were already shown is kept in player prefs through the GetDidShow and SetDidShow pairs.
 * Any failure clears the downloaded values and both flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Prime31;


public class SystemVersion : TSingleton<SystemVersion>
{
	public float _SystemVersion = 1.1f;
	
	public float NewsVersion
	{
		get { return PlayerPrefsWrapper.GetFloat("NewsVersion", 0.0f); }
		set { PlayerPrefsWrapper.SetFloat("NewsVersion", value); }
	}
	
	public float DownloadedGameVersion
	{
		get { return m_fDownloadedGameVersion; }
	}
	
	public bool ShowDialogNewGameVersion
	{
		get { return m_bShowDialogNewGameVersion; }
		set { m_bShowDialogNewGameVersion = value; }
	}
	
	public float DownloadedNewsVersion
	{
		get { return m_fDownloadedNewsVersion; }
	}
	
	public bool ShowDialogNewNewsVersion
	{
		get { return m_bShowDialogNewNewsVersion; }
		set { m_bShowDialogNewNewsVersion = value; }
	}
	
	public string DownloadedNewsVersionData
	{
		get { return m_strDownloadedNewsVersionData; }
	}
	
	public bool IsNewVersionInAppStore
	{
		// With the default 1.1 this stays false while the downloaded version is 0, which is its
		// value before a download and after a failure.
		get { return (m_fDownloadedGameVersion > _SystemVersion); }
	}
	
	
	private bool m_bShowDialogNewGameVersion = false;
	private bool m_bShowDialogNewNewsVersion = false;
	
	private float m_fDownloadedGameVersion = 0.0f;
	private float m_fDownloadedNewsVersion = 0.0f;
	private string m_strDownloadedNewsVersionData = string.Empty;
	
	
	protected override void Awake()
	{
		base.Awake();
		
		// The first-launch check, the version save and the download run only on the instance that
		// is the singleton.
		if (singleton == this)
		{
			float fPrevVersion = PlayerPrefsWrapper.GetFloat("SystemVers", 0.0f);
			
			// A stored 0 means no earlier launch saved a version, so the current news is marked as
			// shown and a fresh install gets no news dialog for it.
			if (fPrevVersion == 0.0f)
			{
				SetDidShowNewsVersion(_SystemVersion);
			}
			
			// Saved after the check, so later launches read a nonzero value and skip the marking.
			PlayerPrefsWrapper.SetFloat("SystemVers", _SystemVersion);
			
			StartDownloading();
		}
	}
	
	private void OnApplicationPause(bool bPause)
	{
		// Re-checks only when the app resumes, not when it pauses.
		if (!bPause)
		{
			StartDownloading();
		}
	}
	
	private void StartDownloading()
	{
		if (SystemManager.IsInternetConnection)
		{
			RetrieveGameVersion();
		}
		else
		{
			ShowDialogNewGameVersion = false;
			ShowDialogNewNewsVersion = false;
		}
	}
	
	private void RetrieveGameVersion()
	{
		Hashtable ht = new Hashtable();
		ht.Add("Type", "Game");
		ht.Add("Platform", "Android");
		
		// The reply arrives later through RetieveGameVersionCompleted.
		NetTransporter.SendData("get_version_data", Prime31.Json.encode(ht), RetieveGameVersionCompleted, false);
	}
	
	private void RetieveGameVersionCompleted(bool bSuccess, string jSon)
	{
		if (bSuccess)
		{
			RetrieveGameVersionSuccess(jSon);
		}
		else
		{
			RetrieveGameVersionFailed("Retrieve Game Version Failed! -> " + jSon);
		}
	}
	
	private void RetrieveGameVersionSuccess(string jSon)
	{
		Dictionary<string, object> results = null;
		
		try
		{
			results = Prime31.Json.decode<Dictionary<string, object>>(jSon);
		}
		catch (System.Exception e)
		{
			RetrieveGameVersionFailed("RetrieveGameVersionSuccess FAILED -> " + e.Message);
			return;
		}
		
		if (results == null)
		{
			RetrieveGameVersionFailed("RetrieveGameVersionSuccess FAILED -> data = null !");
			return;
		}
		
		// Values must arrive as JSON strings, because a number makes "as string" null and TryParse
		// fail. The invariant culture parses "1.2" the same way on devices that use a comma as the
		// decimal separator.
		if (!results.ContainsKey("version_game") || (float.TryParse(results["version_game"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out m_fDownloadedGameVersion) == false))
		{
			RetrieveGameVersionFailed("RetrieveGameVersionSuccess FAILED -> Problem With Key = version_game !");
			return;
		}
		
		if (!results.ContainsKey("version_news") || (float.TryParse(results["version_news"] as string, NumberStyles.Float, CultureInfo.InvariantCulture, out m_fDownloadedNewsVersion) == false))
		{
			RetrieveGameVersionFailed("RetrieveNewsVersionSuccess FAILED -> Problem With Key = version_news !");
			return;
		}
		
		// data_news is required and must not be empty; otherwise everything is reset as on any
		// other failure.
		if (results.ContainsKey("data_news") && (string.IsNullOrEmpty(results["data_news"] as string) == false))
		{
			m_strDownloadedNewsVersionData = results["data_news"] as string;
		}
		else
		{
			RetrieveGameVersionFailed("RetrieveNewsVersionSuccess FAILED -> Problem With Key = data_news !");
			return;
		}
		
		// Example with _SystemVersion 1.1: downloaded 1.2 and a stored ShowedGameVersion of 1.1
		// give true, so the game flag is set and the news flag keeps its previous value.
		if (m_fDownloadedGameVersion > _SystemVersion && !GetDidShowGameVersion(m_fDownloadedGameVersion))
		{
			ShowDialogNewGameVersion = true;
		}
		else if (m_fDownloadedGameVersion <= _SystemVersion && !GetDidShowNewsVersion(_SystemVersion))
		{
			ShowDialogNewGameVersion = false;
			
			// News is flagged only when its version equals the running version, for example news
			// 1.1 with build 1.1f, since both round to the same float.
			if (m_fDownloadedNewsVersion == _SystemVersion && !GetDidShowNewsVersion(m_fDownloadedNewsVersion))
			{
				ShowDialogNewNewsVersion = true;
			}
			else
			{
				ShowDialogNewNewsVersion = false;
			}
		}
	}
	
	private void RetrieveGameVersionFailed(string strError)
	{
		// This also clears flags that an earlier successful check had set.
		m_fDownloadedGameVersion = 0;
		m_fDownloadedNewsVersion = 0;
		m_strDownloadedNewsVersionData = string.Empty;
		
		ShowDialogNewGameVersion = false;
		ShowDialogNewNewsVersion = false;
	}
	
	
	public bool GetDidShowGameVersion(float fVersion)
	{
		float fShowedVersion = PlayerPrefsWrapper.GetFloat("ShowedGameVersion", 0.0f);
		// A version counts as shown when the stored value is at least that version, so storing 1.3
		// also covers 1.2; a version that was never stored reads as 0.
		return fShowedVersion >= fVersion;
	}
	
	public void SetDidShowGameVersion(float fVersion)
	{
		PlayerPrefsWrapper.SetFloat("ShowedGameVersion", fVersion);
	}
	
	public bool GetDidShowNewsVersion(float fVersion)
	{
		float fShowedVersion = PlayerPrefsWrapper.GetFloat("ShowedNewsVersion", 0.0f);
		return fShowedVersion >= fVersion;
	}
	
	public void SetDidShowNewsVersion(float fVersion)
	{
		PlayerPrefsWrapper.SetFloat("ShowedNewsVersion", fVersion);
	}
}
