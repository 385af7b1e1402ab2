/*
 * Connects the shared wrapper base to the Prime31 Android plugin. On startup, the singleton
 * instance subscribes to the plugin's session-opened and login-failed events. When online, it asks
 * the server whether a stored session is still valid. A valid session or a successful login leads
 * to RetrieveLocalPlayerData, whose profile callback stores m_LocalPlayer and fires the success
 * event; every other outcome is reported as an error code. While a check or login is under way,
 * m_bIsLogging blocks new login requests.
 */
using UnityEngine;
using System.Collections.Generic;
public class IDFacebookWrapperAndroid : IDFacebookWrapper
{
#region IDFacebookWrapper implementation
	public IDFacebookWrapperAndroid () {}
	/// <summary>
	/// True whenever the plugin holds any non-empty token, even if the session behind it is no
	/// longer valid.
	/// </summary>
	public override bool HasToken {	
		get {
			return !string.IsNullOrEmpty(Prime31.FacebookAndroid.getAccessToken());
		}
	}
	public override bool IsLoggedIn 
	{	
		get {
			// Stays false after a session opens until the profile request has filled
			// m_LocalPlayer, so a login counts as complete only once the player data has arrived.
			return m_LocalPlayer != null && IsSessionValid();
		}
	}
	#region Session
    protected override bool IsSessionValid()
    {
		// All three checks must pass: the base rule, the plugin's own session check and a
		// non-empty token.
		return base.IsSessionValid() && Prime31.FacebookAndroid.isSessionValid() && !string.IsNullOrEmpty(Prime31.FacebookAndroid.getAccessToken());
	}
	#endregion
	#region MonoBehaviour
	protected override void Awake()
	{

		base.Awake ();
        // Only the registered singleton subscribes and initialises the plugin, so a duplicate
        // component adds no second set of handlers. OnDestroy uses the same test, which keeps
        // subscribe and unsubscribe paired.
        if (this == TSingleton<IDFacebookWrapper>.singleton)
        {
            Prime31.FacebookManager.sessionOpenedEvent += EvSessionOpened;
            Prime31.FacebookManager.loginFailedEvent += EvLoginFailed;
            Prime31.FacebookAndroid.init(true);
        }
	}
	protected override void OnDestroy() {
        if (this == TSingleton<IDFacebookWrapper>.singleton)
        {
            Prime31.FacebookManager.sessionOpenedEvent -= EvSessionOpened;
            Prime31.FacebookManager.loginFailedEvent -= EvLoginFailed;
        }
		base.OnDestroy();
	}
    #endregion MonoBehaviour
    #region TSingleton
	protected override void SingletonStart()
	{
        base.SingletonStart();
        if (SystemManager.IsInternetConnection)
        {
            // Set before the server check so that LogIn calls made while it runs are ignored.
            m_bIsLogging = true;
            Prime31.Facebook.instance.checkSessionValidityOnServer(CheckSessionValidityCompleted);
        }
	}
	#endregion
	private void CheckSessionValidityCompleted( bool bIsValid )
	{
		if (bIsValid)
		{
			m_bIsSessionOpened = true;
			Prime31.Facebook.instance.getMe(EvRetrevieLocalPlayerCompleted);
		}
        else
        {
            // An invalid session is logged out locally and the logging flag cleared, so a later
            // LogIn can start a fresh login.
            Prime31.FacebookAndroid.logout();
			m_bIsLogging = false;
        }
	}
	#region Login
	public override void LogIn()
	{
        // There are three cases. If idle and not logged in, it starts a login, or reports
        // NO_INTERNET_CONNECTION when offline. If already logged in, it repeats the success event.
        // If a login is already under way, it does nothing.
        if (!IsLoggedIn && !m_bIsLogging)
        {
			if(SystemManager.IsInternetConnection)
	        {
	            m_bIsLogging = true;
	            Prime31.FacebookAndroid.login();
	        }
	        else
	        {
	            FireEventLoginFailed(IDFBError.EErrorCode.NO_INTERNET_CONNECTION);
	        }
        }
        else if (IsLoggedIn)
        {
            FireEventLoginSuccess();
        }
	}
    public override void LoginWithReadPermissions()
    {
        // Uses the wrapper's default permission set.
        LoginWithReadPermissions(m_tReadPermissions);
    }
    public override void LoginWithReadPermissions(string[] permissions)
    {
		if (!IsLoggedIn && !m_bIsLogging)
        {
			if(SystemManager.IsInternetConnection)
	        {
	            m_bIsLogging = true;
	            Prime31.FacebookAndroid.loginWithReadPermissions(permissions);
	        }
	        else
	        {
	            FireEventLoginFailed(IDFBError.EErrorCode.NO_INTERNET_CONNECTION);
	        }
		}
        else if (IsLoggedIn)
        {
            FireEventLoginSuccess();
        }
    }
#endregion
	#region LogOut
	public override void Logout()
	{
		if(IsLoggedIn)
		{
            m_bIsSessionOpened = true;
			Prime31.FacebookAndroid.logout();
            // Friend lists are cleared only after the log-out event has been fired.
            EvLogOutSuccess();
		}
    }
    void EvSessionOpened()
    {
        m_bIsSessionOpened = true;
        RetrieveLocalPlayerData();
    }
    void EvLoginFailed(Prime31.P31Error strError)
    {
        // The plugin's error detail is dropped, and every login failure is reported as UNKNOWN.
        FireEventLoginFailed(IDFBError.EErrorCode.UNKNOWN);
    }
	private void EvLogOutSuccess()
    {
		FireEventLogOutSuccess();
		m_vAppFriends.Clear ();
		m_vFriends.Clear ();
	}
	#endregion
	#region Util
    protected override void RetrieveLocalPlayerData()
    {
        if (IsSessionValid())
        {
            Prime31.Facebook.instance.getMe(EvRetrevieLocalPlayerCompleted);
        }
        else
        {
            FireEventLoginFailed(IDFBError.EErrorCode.NOT_LOGGED_IN);
        }
	}
	private void EvRetrevieLocalPlayerCompleted(string strError, Prime31.FacebookMeResult result)
    {
		if ( string.IsNullOrEmpty(strError) && result != null)
		{
            // The avatar link is built from the profile id and asks for a 128 by 128 picture.
            m_LocalPlayer = new IDSocialUserData(result.id, result.name, "http://graph.facebook.com/" + result.id + "/picture?width=128&height=128", true);
			FireEventLoginSuccess();
		}
		else
		{
            FireEventLoginFailed(IDFBError.EErrorCode.UNKNOWN);
		}
	}
    public override void PrintSessionPermissions()
    {
        List<object> permissions = Prime31.FacebookAndroid.getSessionPermissions();
        // Logged only when the plugin returns a list.
        if ( permissions != null )
        {
            Prime31.Utils.logObject(permissions);
        }
    }

    public override void PrintToken()
    {
    }
    #endregion Util
#endregion
}
