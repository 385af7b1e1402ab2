/*
 * Supplies tuning values from one active ConfigContainer. Awake starts from the inspector-assigned
 * _Container, replaces it with a JSON copy cached in secure prefs, then downloads a fresh copy;
 * every resume from pause restarts that download. A downloaded or cached container is used only if
 * it decodes and has TimeToGetGift above 0. An accepted download is written back to the cache and
 * announced through EventConfigLoaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

using UnityEngine;
using MineTra;

public class SimpleConfigManager : TSingleton<SimpleConfigManager>
{
	
	public		static	event	Action	EventConfigLoaded;
	
	/// <summary>
	/// Serializable so the inspector can show it; the JSON decoder fills the same fields.
	/// </summary>
	[Serializable]
	public class ConfigContainer
	{
		public float TimeToGetGift 							{ get { return _TimeToGetGift; } }

		public bool GiftsEnabled 							{ get { return _AndroidGiftsEnabled; } }
		public bool AskForReviewEnabled 					{ get { return _AndroidAskForReviewEnabled; } }

		[Header("Gifts")]
		public bool _AndroidGiftsEnabled;
		public float _TimeToGetGift							= 0;
		
		[Header("AskForReview")]
		public bool _AndroidAskForReviewEnabled;

		[Header("Special Offers")]
		[ArrayPrettyIndexer(1, "Num Upgrades")]
		public int[] _NumUpgradesForSpecialOffer;

		[ArrayPrettyIndexer(1, "Extra Stars")]
		public int[] _NumStarsMultiplierSpecialOffer;
	}

	public ConfigContainer _Container;
	private static ConfigContainer m_pActiveContainer = null;
	/// <summary>
	/// If read before Awake has set the active container, falls back to the singleton's inspector
	/// container.
	/// </summary>
	public static ConfigContainer Container 
	{
		get 
		{
			if(m_pActiveContainer == null)
			{
				m_pActiveContainer = singleton._Container;		
			}
			
			return m_pActiveContainer;	
		}		
	}


	// Unity
	protected override void Awake()
	{
		base.Awake();
		if(this == singleton)
		{
			m_pActiveContainer = _Container;
			if(PlayerPrefsWrapper.HasKeySecure("Cfg_Container") == true)
			{
				string strJson = PlayerPrefsWrapper.GetStringSecure("Cfg_Container", string.Empty);
				if(string.IsNullOrEmpty(strJson) == false)
				{
					LoadConfig(strJson);	
				}
			}
			
			StartCoroutine(DownloadConfig());
			
			DontDestroyOnLoad(gameObject);
		}
	}
	
	private void OnApplicationPause(bool isPaused)
	{
		if(isPaused == false)
		{
			// Cancels any download still running, so only the latest one can replace the
			// container.
			StopAllCoroutines();
			StartCoroutine(DownloadConfig());
		}
	}
	
	private IEnumerator DownloadConfig()
	{
		string timestamp = UtilTime.GetTimeStamp();
		string config_path = "http://server.example/news/sf_2014_conf_v1.json";
		// The timestamp query makes each request URL differ.
		config_path += "?p" + timestamp;
		
		WWW www = new WWW(config_path);
		yield return www;
		
		if(string.IsNullOrEmpty(www.error) && string.IsNullOrEmpty(www.text) == false)
		{
			try
			{
				ConfigContainer container = Prime31.Json.decode<ConfigContainer>(www.text);
				// TimeToGetGift above 0 is the validity test. A file where it is 0 or absent
				// decodes to 0 and is neither used nor cached.
				if(container != null && container.TimeToGetGift > 0)
				{
					m_pActiveContainer = container;
					PlayerPrefsWrapper.SetStringSecure("Cfg_Container", www.text);
				}
				
				// Raised whenever decoding does not throw, even if the container was rejected.
				if(EventConfigLoaded != null)
				{
					EventConfigLoaded();	
				}
			}
			catch(Exception ex)
			{
				Debug.LogWarning("Can't load downloaded configuration file: " + ex.Message);
			}
		}
	}
	
	private void LoadConfig(string strJson)
	{
		try
		{
			ConfigContainer container = Prime31.Json.decode<ConfigContainer>(strJson);
			// A rejected cached copy falls back to the inspector container. If decoding throws,
			// the active container stays as Awake set it.
			m_pActiveContainer = (container != null && container.TimeToGetGift > 0) ? container : _Container;
		}
		catch(Exception ex)
		{
			Debug.LogWarning("Can't load configuration file: " + ex.Message);
		}
	}
	
	[Conditional("ENABLE_LOGS")]
	private static void Log(string log)
	{
		Debug.Log("SimpleConfigManager: " + log);
	}	
}
