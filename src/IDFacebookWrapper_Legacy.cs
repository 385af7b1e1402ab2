/*
 * Base wrapper for Facebook login, scores and leaderboard, built on Prime31 Graph requests.
 * Subclasses override Login and CheckPermissions, then call ReauthSuccess, which checks
 * permissions and requests the player's own score. OnGetScoreComplete fills the local player
 * record and best score, then FireEventLoginSuccess raises the first-login and login events.
 * GetLeaderBoard merges the app's score list into m_vFriends by user id and starts one avatar
 * download per entry. LoadAvatar counts finished downloads against the latest result, so
 * EventAllAvatarsLoaded fires once per leaderboard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Prime31;

/*=======================================================================
 Wrapper for Facebook that implements both Android and iOS versions
 ---------------------------------------------------------------
 method naming conventions:
 
 From UI to the wrapper:
 - { PublicFacingFunction() }
 - { EvFunctionCalledFromUI() }
 
 From Android(SDK).../iOS(Prime31) to the wrapper:
 - { OnAndroidCallback() }
 - { EvOniOSCallback() }
 
 ========================================================================*/
public class IDFacebookWrapper_Legacy : TSingleton<IDFacebookWrapper_Legacy> 
{
	//--------------------------------------------------
	// Constants
	//--------------------------------------------------
	private const string FB_APP_ID = "YOUR_FACEBOOK_APP_ID";
	public const string ICON_URL = "http://www.mygamesite.com/fbicon.png";

	
	//--------------------------------------------------
	// Events
	//--------------------------------------------------
	public static event System.Action<IDGameCenterWrapper.GCFriend> 			EventAvatarLoaded;
	public static event System.Action<Dictionary<string, IDGameCenterWrapper.GCFriend>> 	EventAllAvatarsLoaded;
	public static event System.Action<Dictionary<string, IDGameCenterWrapper.GCFriend>>	EventLeaderboardLoadedSuccess;
	public static event System.Action<string> 									EventLeaderboardLoadedFailed;

	public static event System.Action 											EventReportScoreCompleted;
	public static event System.Action<string> 									EventReportScoreFailed;

	public static event System.Action 											EventLoginSuccess;

	public static event System.Action<string> 									EventLoginFailed;

	public static event System.Action											EventLoggedForTheFirstTime;

	public int _FacebookLogInBonus = 200;

	private IDGameCenterWrapper.GCFriend m_Player = new IDGameCenterWrapper.GCFriend();
	/// <summary>
	/// Returns the same object that OnGetScoreComplete fills, not a copy, so callers see later
	/// updates.
	/// </summary>
	public IDGameCenterWrapper.GCFriend LocalPlayer { get { return m_Player; } }

	/// <summary>
	/// Keyed by user id. Leaderboard loads add or update entries here, and this class never removes
	/// them.
	/// </summary>
	private Dictionary<string, IDGameCenterWrapper.GCFriend> m_vFriends = new Dictionary<string, IDGameCenterWrapper.GCFriend>();

	//--------------------------------------------------
	// Private
	//--------------------------------------------------
	protected int m_nBestScore = -1;
	/// <summary>
	/// Starts at -1, so the first score of 0 or more replaces it. After that it only grows, in
	/// ReportScore and OnGetScoreComplete.
	/// </summary>
	public	int BestScore { get { return m_nBestScore; } }

	public string PlayerID { get { return m_Player._Id; } }
	public string PlayerName	{ get { return m_Player._Alias; } }
	public Texture2D PlayerFbAvatar{ get { return m_Player._Avatar; } }

	/// <summary>
	/// Gates ReportScore and GetLeaderBoard; when false, both return without raising any event.
	/// </summary>
	public static bool IsLoggedIn 
	{ 
		get 
		{ 
			return Prime31.FacebookAndroid.isSessionValid (); 
		} 
	}

	/// <summary>
	/// Set before the score request and cleared at the end of OnGetScoreComplete, so overlapping
	/// requests are refused.
	/// </summary>
	protected bool m_bRetrievingPlayerScore = false;
	/// <summary>
	/// Read by ReauthSuccess but set nowhere in this class, so an override of CheckPermissions must
	/// set it for the score request to run.
	/// </summary>
	protected bool m_bPermissionIsValid = false;

	protected List<object> currentPermissions;


	//--------------------------------------------------
	// Methods
	//--------------------------------------------------
	public Dictionary<string, IDGameCenterWrapper.GCFriend> GetFriends() { return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vFriends); }

	//--------------------------------------------------
	// Unity Events
	//--------------------------------------------------
	protected override void Awake ()
	{
		base.Awake();

		if( this == singleton )
		{
		}
	}

	protected override void OnDestroy ()
	{
		if( this == singleton )
		{

		}

		base.OnDestroy ();	
	}

	//
	// Facebook Init
	//
	protected virtual void LoginSuccess() {}

 
	//
	// Facebook Login Callback
	// Responsible for updating account permissions
	//
	protected void ReauthSuccess()
	{
		Debug.Log(" *** Facebook >> ReauthSuccess ***  permissionIsValid: " + m_bPermissionIsValid);
		// The outcome is read from m_bPermissionIsValid, not from the return value.
		this.CheckPermissions(false);
		
		if(m_bPermissionIsValid)
		{
			this.GetMyScore();
		}
	}

	//
	// Login was successful - retrieving Fb friends
	//
	protected void FireEventLoginSuccess()
	{
		// LoggedToFb works as a one-time flag. When it is 0 or missing, the first-login handler
		// sets it to 1 and fires its event before EventLoginSuccess.
		if( PlayerPrefsWrapper.GetIntSecure("LoggedToFb", 0) == 0 )
		{
			EvLoggedToFbForTheFirstTime();
		}

		if (EventLoginSuccess != null)
			EventLoginSuccess();
	}

	//
	// evLoginError
	//
	protected void EvLogginFailed(P31Error error)
	{
		if (EventLoginFailed != null)
		{
			EventLoginFailed (error.message);
		}
	}
	//--------------------------------------------------
	//  Methods
	//--------------------------------------------------
	// Start
	public virtual void Login() {}
	public virtual void Logout() {}

	public virtual bool CheckPermissions(bool requestIfNeeded = true) { return true; }
 
	public virtual void RequestPermissions () 
    { 
        Debug.Log(this.GetType().ToString()+" >> RequestPermissions");; 
    }

	public void ReportScore (int score)
	{
		if(!IsLoggedIn) return;
		// Uses the default true; a false result drops the score without any event.
		if (!CheckPermissions ()) return;	

		// The local best is raised before sending and is not lowered if the post fails.
		if (score > BestScore)
		{
			m_nBestScore = score;
		}

		var path = "me/scores";
		var query = new Dictionary<string, object>();			
		// Sent as text, e.g. 1500 goes as "1500".
		query.Add ("score", score.ToString ()); 

		// EvReportScoreCompleted treats an empty error string as success.
		Facebook.instance.graphRequest( path, HTTPVerb.POST, query, EvReportScoreCompleted );
	}

	protected void EvReportScoreCompleted( string error, object result )
	{
		if (string.IsNullOrEmpty (error)) {
			if (EventReportScoreCompleted != null)
				EventReportScoreCompleted ();
		} else 
		{
			if (EventReportScoreFailed != null)
				EventReportScoreFailed (error);
		}
	}

	public void GetMyScore()
	{
		// A call made while a request is pending returns at once.
		if (m_bRetrievingPlayerScore)
			return;
		m_bRetrievingPlayerScore = true;
		
		string path = "me/scores";		
		Facebook.instance.graphRequest (path, HTTPVerb.GET, OnGetScoreComplete);	
	}

	protected void OnGetScoreComplete( string error, object result )
	{
		if (string.IsNullOrEmpty (error))
		{
			Dictionary<string, object> dict = result as Dictionary<string, object>;	
			// Each entry holds 'score' and a 'user' object with 'id' and 'name'. Only the first
			// entry is read as the player's own.
			List<object> list = dict ["data"] as List<object>;
			if (list.Count > 0)
			{
				Dictionary<string, object> contactFbAppData = list [0] as Dictionary<string, object>;
				Dictionary<string, object> contactFbUserData = contactFbAppData ["user"] as Dictionary<string, object>;

				// Unboxing as long needs a boxed long. E.g. a score of 1500 becomes _Value 1500
				// and, being above a best of -1, the new best.
				m_Player._Value = (long)contactFbAppData["score"];
			 	m_Player._Id = contactFbUserData ["id"] as string;
				m_Player._Alias = contactFbUserData ["name"] as string;

				if(m_Player._Value > BestScore)
				{
					m_nBestScore = (int)m_Player._Value;
				}
			}
			// Runs even for an empty list, so login succeeds before the player has any score.
			FireEventLoginSuccess();
		}
		else 
		{
			// A failed score fetch is reported as a login failure.
			if (EventLoginFailed != null)
				EventLoginFailed (error);
		}

		m_bRetrievingPlayerScore = false;
	}

	public void GetLeaderBoard()
	{
		if (IsLoggedIn)
		{
			var path = "/"+FB_APP_ID+"/scores";	
			Facebook.instance.graphRequest( path, OnLeaderboardComplete );
		}
	}

	protected void OnLeaderboardComplete( string error, object result )
	{
		if (string.IsNullOrEmpty (error))
		{
			Dictionary<string, object> dict = result as Dictionary<string, object>;	
			List<object> list = dict ["data"] as List<object>;
			// Resetting the counters and bumping the generation make avatar loads from earlier
			// results stale, so they stop counting.
			leaderboardTotal = list.Count;
			leaderboardCount = 0;
			++leaderboardGeneration;
			for (int i = 0; i < list.Count; ++i)
			{
				Dictionary<string, object> contactFbAppData = list [i] as Dictionary<string, object>;
				Dictionary<string, object> contactFbUserData = contactFbAppData ["user"] as Dictionary<string, object>;

				string	  id			= contactFbUserData ["id"] as string;

				// Known ids keep their object and are updated in place, so references held
				// elsewhere stay valid. Every entry starts a fresh avatar download.
				if (!m_vFriends.ContainsKey(id))
				{
					IDGameCenterWrapper.GCFriend friend = new IDGameCenterWrapper.GCFriend();
					friend._Value 		= (long)contactFbAppData["score"];
					friend._Id 			= id;
					friend._Alias 		= contactFbUserData ["name"] as string;
					friend._AvatarPath 	= "http://graph.facebook.com/"+friend._Id+"/picture?width=128&height=128";

					m_vFriends.Add(id, friend);
               		StartCoroutine(LoadAvatar(friend));
				}
				else
				{
					m_vFriends[id]._Value 		= (long)contactFbAppData["score"];
					m_vFriends[id]._Alias 		= contactFbUserData ["name"] as string;
					m_vFriends[id]._AvatarPath 	= "http://graph.facebook.com/"+m_vFriends[id]._Id+"/picture?width=128&height=128";
               		StartCoroutine(LoadAvatar(m_vFriends[id]));
				}
			}	
				
			// Fires before any avatar loads and passes the live dictionary, not a copy like
			// GetFriends.
			if (EventLeaderboardLoadedSuccess != null)
				EventLeaderboardLoadedSuccess (m_vFriends);		
			// With no entries no LoadAvatar runs, so the all-loaded event fires here instead.
			if (list.Count == 0 && EventAllAvatarsLoaded != null)
				EventAllAvatarsLoaded (m_vFriends);
		} else
		{
			if (EventLeaderboardLoadedFailed != null)
				EventLeaderboardLoadedFailed (error);
		}
	}

	/// <summary>
	/// E.g. a result with 3 entries sets total 3, and the third counted load fires
	/// EventAllAvatarsLoaded.
	/// </summary>
	protected int leaderboardTotal = 0;
	protected int leaderboardCount = 0;
	private int leaderboardGeneration = 0;

	protected IEnumerator LoadAvatar(IDGameCenterWrapper.GCFriend cFbFriend)
	{
		// If a newer leaderboard arrives before this load finishes, the generation check below
		// fails and this load is not counted.
		int generation = leaderboardGeneration;
		WWW www = new WWW(cFbFriend._AvatarPath);

		// Wait for download to complete
		yield return www;

		float elapsedTime = 0;
        // Waits up to 4 seconds of frame time; on timeout the load counts as failed.
        while (!www.isDone)
        {
           	elapsedTime += Time.deltaTime;
			
           	if (elapsedTime >= 4) break;
			
			yield return null;
       	}

		// A failed load leaves _Avatar unchanged and skips EventAvatarLoaded. It still counts
		// toward completion, so one bad image cannot hold back the all-loaded event.
		bool loaded = www.isDone && string.IsNullOrEmpty(www.error);
		if (loaded)
			cFbFriend._Avatar = www.texture;
		
		if (loaded && EventAvatarLoaded != null)
			EventAvatarLoaded(cFbFriend);

		// Because && short-circuits, ++ runs only for the current generation.
		if (generation == leaderboardGeneration && ++leaderboardCount >= leaderboardTotal)
		{
			if (EventAllAvatarsLoaded != null)
				EventAllAvatarsLoaded(m_vFriends);
		}
	}

	
	//
	// Facebook posting to wall
	//
	public virtual void PostScoreToWall( int score ) 
	{
		
	}


	//
	// Handles Invitation for a friend
	//
	public virtual void InvitePlayer()
	{
	
	}

	//
	// !! Store in FB Wrapper for old implementation in Fort Golden
	//
	public Dictionary<string, IDGameCenterWrapper.GCFriend> GetAppFbFriends() { return new Dictionary<string, IDGameCenterWrapper.GCFriend>(m_vFriends); }

	protected void EvLoggedToFbForTheFirstTime()
	{
		// Stored before the event is raised, so listeners already see the flag set.
		PlayerPrefsWrapper.SetIntSecure("LoggedToFb", 1);
		if( EventLoggedForTheFirstTime != null )
		{
			EventLoggedForTheFirstTime();	
		}
	}
}
