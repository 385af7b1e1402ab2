/*
 * Bootstraps Android platform services and reports system state through static events. Awake adds
 * the in-app, friends, Facebook, game-service and cloud components only when their singletons are
 * missing, caches the OS version and starts an analytics session. Start may then log in to the
 * game service once. Update polls screen orientation, and OnApplicationPause restarts an internet
 * reachability check on resume. After a Facebook login it asks for permissions and logs out if
 * friends access was not granted.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class SystemManager : MonoBehaviour
{
	public  static 	event 	Action							EventStartRefreshingInternetConnection;
	public  static 	event 	Action<bool>					EventEndRefreshingInternetConnection;

	public	static	event	Action								EventQuitGame;
	public  static 	event 	Action<bool>						EventOnApplicationPause;
	public  static 	event   Action<ScreenOrientation>			EventScreenOrientationChanged;

	/// <summary>
	/// -1 means not yet read; SystemVersion fills it on first use and Awake sets it directly.
	/// </summary>
	private static float 										m_fSystemVersion = -1;
	
	//--------------------------------------------------
	// SystemVersion
	public static float SystemVersion 
	{
		get 
		{
			if (m_fSystemVersion < 0) 
			{
				m_fSystemVersion = GetSystemVersion ();
			}
			return m_fSystemVersion;
		}
	}
	
	//--------------------------------------------------
	// 
	private ScreenOrientation 	m_eCurrentScreenOrientation;
	public  bool IsPortrait 	{ get { return (m_eCurrentScreenOrientation == ScreenOrientation.Portrait || m_eCurrentScreenOrientation == ScreenOrientation.PortraitUpsideDown); }}
	public  bool IsLandscape	{ get { return (m_eCurrentScreenOrientation == ScreenOrientation.LandscapeLeft || m_eCurrentScreenOrientation == ScreenOrientation.LandscapeLeft || m_eCurrentScreenOrientation == ScreenOrientation.LandscapeRight); }}

	//--------------------------------------------------
	public static ScreenOrientation ScreenOrentation  { get { return Screen.orientation; }}

	//--------------------------------------------------
	// Methods
	//--------------------------------------------------			
	// Unity
	private void Awake()
	{
		// Register listeners
		IDFacebookWrapper.EventLogInSuccess += EvLogInToFBSuccess;

		// Init android dialogs theme - 5 default theme (light), 4 holo light theme (light), 3 holo dark theme (dark), 2 holo theme (dark)
		EtceteraAndroid.setAlertDialogTheme(5);
		// Init Permissions manager
		IDPermissionsManager.Init();

		// Memory allocation
		m_fSystemVersion = GetSystemVersion ();
		
		// Allocates 4096 separate 1 KB arrays (about 4 MB), drops every reference and forces a
		// full collection.
		int numBuffers = 4096;
		object[] bytes = new object[numBuffers];
		for (int i = 0; i < numBuffers; ++i)
		{
			bytes[i] = new byte[1024];
		}
		bytes = null;
		System.GC.Collect();		

		Application.runInBackground = false;

		// Init
		if(!TSingleton<IDInAppManager>.IsSingletonCreated)		{ InitInApps(); 				}		
		// Each component is added only when its singleton does not exist yet, so a SystemManager
		// created again in a later scene adds no duplicates.
		if(!TSingleton<FriendsManager>.IsSingletonCreated)		{ InitFriendsManager(); 		}
		if(!TSingleton<IDFacebookWrapper>.IsSingletonCreated)	{ InitFacebook(); 				}
		if(!TSingleton<IDGameCenterWrapper>.IsSingletonCreated)	{ InitGameCenter(); 			}
		if(!TSingleton<IDCloudManager>.IsSingletonCreated)		{ InitCloud(); 					}

		// Seeds the value Update compares against, so startup fires no orientation change.
		m_eCurrentScreenOrientation = Screen.orientation;
	
		//flurry init
		FlurryWrapper.startSession("YOUR_FLURRY_API_KEY", "YOUR_FLURRY_SECONDARY_KEY", false);

		// Keeps this object and every component added to it alive across scene loads.
		DontDestroyOnLoad(gameObject);	
	}
	
	private void OnDestroy()
	{
		// Removes both handlers, since EvLogInToFBSuccess may have added the permissions one.
		IDFacebookWrapper.EventLogInSuccess -= EvLogInToFBSuccess;
		IDFacebookWrapper.EventRetrievePermissionsSuccess -= EvRetrievePermissionsSuccess;
	}


	private bool m_bStarted = false;
	private void Start()
	{
		if(!m_bStarted)
		{
			m_bStarted = true;
			// Automatic game-service login needs all three: no earlier cancel, the intro already
			// played, and HasLoggedToGC still 0.
			if(TSingleton<IDGameCenterWrapper>.singleton.PlatformWasCancelPressed == false && SaveGame.IsIntroPlayed == true && PlayerPrefsWrapper.GetInt("HasLoggedToGC", 0) == 0 )
			{ 
				TSingleton<IDGameCenterWrapper>.singleton.PlatformLogIn();	
			}
		}
	}


	//--------------------------------------------------
	// Init (inner methods)
	//--------------------------------------------------
	// 
	private void InitInApps()
	{
		gameObject.AddComponent<IDInAppManagerAndroid>();
		if(!TSingleton<BillingManager>.IsSingletonCreated) gameObject.AddComponent<BillingManager>();
		
		// Unity runs a new component's Awake during AddComponent. Initialization and the product
		// list request happen only if that registered the singleton.
		if(TSingleton<IDInAppManager>.IsSingletonCreated)
		{
			TSingleton<IDInAppManager>.singleton.Initialize();
			TSingleton<IDInAppManager>.singleton.RetrieveProductsList();
		}
	}
	
	// 
	private void InitFriendsManager()
	{
		gameObject.AddComponent<FriendsManager>();
	}
	
	//
	private void InitFacebook()
	{
		gameObject.AddComponent<IDFacebookWrapperAndroid>();
	}

	//
	private void InitGameCenter()
	{
		gameObject.AddComponent<IDGameCenterWrapperAndroid>();
        gameObject.AddComponent<IDServiceGameCenter>();
	}
	
	// 
	private void InitCloud()
	{
        gameObject.AddComponent<IDCloudManagerAndroid>();
	}


	//--------------------------------------------------
	private void Update()
	{
		// Polled every frame; the event fires once per change with the new orientation.
		if(m_eCurrentScreenOrientation != Screen.orientation)
		{
			m_eCurrentScreenOrientation = Screen.orientation;
			EventScreenOrientationChanged.fire(m_eCurrentScreenOrientation);
		}
	}


	//--------------------------------------------------
	// Internet
	public static bool IsInternetConnection
	{
		get
		{
			return (Application.internetReachability != NetworkReachability.NotReachable);
		}
	}



	//--------------------------------------------------
	// Get android version
	
	private static float GetSystemVersion ()
	{
		string tmp = SystemInfo.operatingSystem;
		string tstr = "";
		// Collects the first run of digits, with at most one dot, and stops at the first other
		// character once the run has begun. E.g. "Android OS 4.4.2 / API-19" gives "4.4", because
		// the second dot is refused and ends the run.
		for (int i = 0; i < tmp.Length; i++) 
		{
			// && binds tighter than ||, so a dot counts only after a digit and only once; a
			// leading dot is skipped.
			if ((tmp [i] >= '0') && (tmp [i] <= '9') || (tmp [i] == '.' && tstr.Length > 0 && !tstr.Contains("."))) 
			{
				tstr += tmp [i];
			} 
			else if (tstr.Length > 0)
			{
				// To handle numbers such as: 4.3-update1
				break;
			}
		}
		float version = 0.0f;
		float tmp_version = 0.0f;
		// The invariant culture keeps the dot as the decimal separator under any locale. With no
		// digits the empty string fails to parse and 0 is returned.
		if (float.TryParse (tstr, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out tmp_version)) 
		{
			version = tmp_version;
		}
		
		return version;
	}
	
	public static bool IsMinOSVersion (float fMinOSVersion)
	{
		return false;
	}

	private void OnApplicationPause (bool bPause)
	{
		if (!bPause) 
		{
			// Stops a check still running from an earlier resume, so only one runs at a time.
			StopAllCoroutines();
			StartCoroutine(RefreshInternetConnection());
		}
		// Fires on both pause and resume.
		EventOnApplicationPause.fire(bPause);
	}
	
	public static void QuitGame()
	{
		EventQuitGame.fire();
	}
	
	private IEnumerator RefreshInternetConnection()
	{
		EventStartRefreshingInternetConnection.fire();
		
		int numRefreshing = 0;
		// Makes at most 10 waits of 0.3 seconds, about 3 seconds, and stops early once reachable.
		// When already reachable, start and end fire together during StartCoroutine.
		while(!IsInternetConnection && numRefreshing < 10)
		{
			yield return new WaitForSeconds(0.3f);
			++numRefreshing;
		}
		
		// Reports reachability at the end, so false means still unreachable after the last wait.
		EventEndRefreshingInternetConnection.fire(IsInternetConnection);
	}


	//--------------------------------------------------
	// Events
	//--------------------------------------------------
	// 
	private void EvResetProgressPerformed()
	{		
		// Assigning null drops every subscriber of this event at once.
		EventOnApplicationPause = null;
	}


	private void EvLogInToFBSuccess()
	{
		// Removing before adding keeps a single subscription even after repeated logins.
		IDFacebookWrapper.EventRetrievePermissionsSuccess -= EvRetrievePermissionsSuccess;
		IDFacebookWrapper.EventRetrievePermissionsSuccess += EvRetrievePermissionsSuccess;	
		TSingleton<IDFacebookWrapper>.singleton.RetrievePermissions();
	}
	
	private void EvRetrievePermissionsSuccess(List<string> vPermissions)
	{
		// One-shot: the handler unsubscribes itself before checking the list.
		IDFacebookWrapper.EventRetrievePermissionsSuccess -= EvRetrievePermissionsSuccess;
		// Without the user_friends permission the player is logged out again.
		if(vPermissions.Contains("user_friends") == false)
		{
			TSingleton<IDFacebookWrapper>.singleton.Logout();
		}
	}



	//--------------------------------------------------
	//Conditional Logging
	[Conditional("DEBUG_SYSTEM_MANAGER")]
	private void Log(string strLog)
	{
		UnityEngine.Debug.Log(GetType().Name + " -> " + strLog );
	}
	
}
