/*
 * Simulates the social backend without any network. Each static entry point creates a throwaway
 * GameObject and adds this component to host a coroutine. That coroutine waits a random delay,
 * draws a random number and reports success about 80% of the time. Results go out through the
 * static events or through the caller's callback, after which the host object destroys itself.
 * Login state lives in the static m_bIsLogged, and user data comes from JSON lists read from the
 * DebugStuff folder under Application.dataPath.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;

public class IDFacebookBinding : MonoBehaviour
{
	/// <summary>
	/// Login, logout, profile, friends and graph calls wait between 1 and 1.5 seconds. Avatar and
	/// user-data calls use a shorter range of 0.1 to 0.5 seconds.
	/// </summary>
	private const float MIN_WAIT_TIME = 1f;
	private const float MAX_WAIT_TIME = 1.5f;
	
#region Constants
    /// <summary>
    /// Static so that listeners outlive the short-lived host objects. Listeners must be attached
    /// before a call starts, and a result with no listener is dropped.
    /// </summary>
    public static event Action EventLogInSuccess;
    public static event Action<string> EventLogInFailed;
    public static event Action EventLogOutSuccess;
    public static event Action<string> EventLogOutFailed;
    public static event Action<string> EventRetrieveUserAvatarSuccess;
    public static event Action<string> EventRetrieveUserAvatarFailed;
	public static event Action<List<IDSocialUserData>> EventRetrieveUsersDataSuccess;
	public static event Action<string> EventRetrieveUsersDataFailed;

	private static bool m_bIsLogged = false;
	public static bool 							IsLogged		{get{return m_bIsLogged;}}

	/// <summary>
	/// The only permissions the simulated permission login accepts.
	/// </summary>
	private static List<string> m_vReadPermissions = new List<string>(new string[] { "public_profile", "user_friends", "email" });
#endregion
	public enum HTTPVerb
	{
		GET = 0,
		POST = 1,
		PUT = 2,
		DELETE = 3,
	}
	#region MonoBehaviour
	void Awake()
	{
		// Keeps the host object alive across scene loads, so a pending coroutine still reports its
		// result and then destroys its own object.
		GameObject.DontDestroyOnLoad(this.gameObject);
	}
	#endregion
	#region LogIn
	public static void LogIn()
	{
		// A static method cannot run a coroutine itself, since StartCoroutine belongs to a
		// MonoBehaviour instance, so a fresh object hosts each call.
		GameObject obj = new GameObject();
        IDFacebookBinding binding = obj.AddComponent<IDFacebookBinding>();
		
        binding.ObjLogIn();
	}
	private void ObjLogIn()
	{
		StartCoroutine(LogInCoroutine());
	}
	IEnumerator LogInCoroutine()
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(MIN_WAIT_TIME, MAX_WAIT_TIME));
		
		/// JUST USE BY DEBUG
        if (UnityEngine.Random.value < 0.8f) // 80% Success
		{
            // Reached when Random.value, which lies between 0 and 1, is below 0.8. For example, a
            // draw of 0.35 lands here, while 0.9 goes to the failure branch.
            m_bIsLogged = true;
			if(EventLogInSuccess != null)
			{
				EventLogInSuccess();
			}
		}
		else // 20% Fail
		{
            m_bIsLogged = false;
			if(EventLogInFailed != null)
			{
		     	EventLogInFailed("IDFacebookBinding -> LogIn -> Failed!");
			}
		}
		
		// Runs after either branch, so each call leaves no object behind.
		Destroy(this.gameObject);
	}
	#endregion
	#region LogIn With Read Permissions
	public static void LogInWithReadPermissions(string[] persmissions)
	{
		GameObject obj = new GameObject();
        IDFacebookBinding binding = obj.AddComponent<IDFacebookBinding>();
		binding.ObjLogInWithReadPermissions(persmissions);
	}
	private void ObjLogInWithReadPermissions(string[] persmissions)
	{
		StartCoroutine(LogInWithReadPermissionsCoroutine(persmissions));
	}
	IEnumerator LogInWithReadPermissionsCoroutine(string[] persmissions)
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(MIN_WAIT_TIME, MAX_WAIT_TIME));
		
		/// JUST USE BY DEBUG
        if (UnityEngine.Random.value < 0.8f) // 80% Success
        {
            // Every requested permission must appear in m_vReadPermissions. Asking for "email" and
            // "user_friends" passes, while adding any other name fails the whole login. An empty
            // array passes.
            bool has_all_permissions = true;
            for (int i = 0; i < persmissions.Length; i++)
            {
                if (!m_vReadPermissions.Contains(persmissions[i]))
                {
                    has_all_permissions = false;
                }
            }
            if (has_all_permissions)
            {
                m_bIsLogged = true;
                if (EventLogInSuccess != null)
                {
                    EventLogInSuccess();
                }
            }
            else
            {
                m_bIsLogged = false;
                if (EventLogInFailed != null)
                {
                    EventLogInFailed("IDFacebookBinding -> LogInWithReadPermissions -> Failed! -> Not allowed permissions");
                }
            }
		}
		else // 20% Fail
		{
            m_bIsLogged = false;
			if(EventLogInFailed != null)
			{
		     	EventLogInFailed("IDFacebookBinding -> LogInWithReadPermissions -> Failed!");
			}
		}
		
		Destroy(this.gameObject);
	}
	#endregion
	#region LogOut
	public static void LogOut()
	{
        GameObject obj = new GameObject();
        IDFacebookBinding binding = obj.AddComponent<IDFacebookBinding>();
        binding.ObjLogOut();
	}
	private void ObjLogOut()
	{
		StartCoroutine(LogOutCoroutine());
	}
	IEnumerator LogOutCoroutine()
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(MIN_WAIT_TIME, MAX_WAIT_TIME));
		
		/// JUST USE BY DEBUG
        if (UnityEngine.Random.value < 0.8f) // 80% Success
		{
            m_bIsLogged = false;
			if(EventLogOutSuccess != null)
			{
				EventLogOutSuccess();
			}
		}
		else // 20% Fail
		{
			// A failed logout leaves m_bIsLogged unchanged, so IsLogged still reports true if it
			// was true before.
			if(EventLogOutFailed != null)
			{
		     	EventLogOutFailed("IDFacebookBinding -> LogOut -> Failed!");
			}
		}
		
		Destroy(this.gameObject);
	}
	#endregion
	#region Account
	public static void getMe(Action<IDSocialUserData, string> completionHandler)
	{
        GameObject obj = new GameObject();
        IDFacebookBinding binding = obj.AddComponent<IDFacebookBinding>();
        binding.ObjGetMe(completionHandler);
    }
    private void ObjGetMe(Action<IDSocialUserData, string> completionHandler)
    {
        StartCoroutine(GetMeCoroutine(completionHandler));
    }
    IEnumerator GetMeCoroutine(Action<IDSocialUserData, string> completionHandler)
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(MIN_WAIT_TIME, MAX_WAIT_TIME));

        /// JUST USE BY DEBUG
        if (UnityEngine.Random.value < 0.8f) // 80% Success
        {
            if (completionHandler != null)
            {
                // The player is built from the device name, with a prefix added to the id so that
                // it differs from the alias.
                IDSocialUserData local_player = new IDSocialUserData();
                local_player._Id = "FB_ID_" + SystemInfo.deviceName;
                local_player._Alias = SystemInfo.deviceName;
                local_player._AvatarPath = "http://graph.facebook.com/" + local_player._Id + "/picture?width=128&height=128";
                // An empty error string marks success; the failure branch passes a null player
                // with a message instead.
                completionHandler(local_player, string.Empty);
            }
        }
        else // 20% Fail
        {
            if (completionHandler != null)
            {
                completionHandler(null, "IDFacebookBinding -> LogOut -> Failed!");
            }
        }

        Destroy(this.gameObject);
    }
    #endregion
    #region Friends
	public static void getFriends(Action<List<IDSocialUserData>,string> completionHandler)
    {
        GameObject obj = new GameObject();
        IDFacebookBinding binding = obj.AddComponent<IDFacebookBinding>();
        binding.ObjGetFriends(completionHandler);
    }
    private void ObjGetFriends(Action<List<IDSocialUserData>, string> completionHandler)
    {
        StartCoroutine(GetFriendsCoroutine(completionHandler));
    }
    IEnumerator GetFriendsCoroutine(Action<List<IDSocialUserData>, string> completionHandler)
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(MIN_WAIT_TIME, MAX_WAIT_TIME));
		
		/// JUST USE BY DEBUG
		if (UnityEngine.Random.value < 0.8f) // 80% Success
		{
            if (completionHandler != null)
            {
                // A missing friends file, or a decode that returns null, gives an empty list,
                // which is still reported as success.
                completionHandler(LoadUsersListFromFile("FB_Friends.txt"), string.Empty);
            }
		}
		else // 20% Fail
		{
			if(completionHandler != null)
			{
				 completionHandler(null,"IDFacebookBinding -> LogOut -> Failed!");
			}
		}
        
        Destroy(this.gameObject);
    }
    #endregion Friends
	#region Graph Requests
	public static void graphRequest(string strPath, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
        GameObject obj = new GameObject();
        IDFacebookBinding binding = obj.AddComponent<IDFacebookBinding>();
		binding.ObjGraphRequest(strPath, verb, parameters, completionHandler);
	}
	private void ObjGraphRequest(string strPath, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
		StartCoroutine(GraphRequestCoroutine(strPath, verb, parameters, completionHandler));
	}
	IEnumerator GraphRequestCoroutine(string strPath, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(MIN_WAIT_TIME, MAX_WAIT_TIME));
		
		/// JUST USE BY DEBUG
		if (UnityEngine.Random.value < 0.8f) // 80% Success
		{
            if (completionHandler != null)
            {
				// parameters should hold an "ids" entry that is a comma-separated string. Without
				// it, the request succeeds with an empty result.
				Dictionary<string, IDSocialUserData> all_users = LoadUsersDictionaryFromFile("FB_Friends.txt");
				// No trimming is done. "a,b" splits into "a" and "b", but "a, b" yields " b",
				// which matches no file entry.
				object ids_value = null;
				string ids_text = (parameters != null && parameters.TryGetValue("ids", out ids_value)) ? ids_value as string : null;
				string[] ids = ids_text != null ? ids_text.Split(new char[] {','}) : new string[0];
				Dictionary<string, Dictionary<string, string>> result = new Dictionary<string, Dictionary<string, string>>();
				for(int i=0; i<ids.Length; i++)
				{
					// Unknown ids are skipped and repeated ids are kept once. For example, with a
					// file holding ids 1 and 2, the request "1,2,1,9" gives two entries, keyed 1
					// and 2.
					if(all_users.ContainsKey(ids[i]) && !result.ContainsKey(ids[i]))
					{
						// Each entry carries only the user's id and name.
						Dictionary<string, string> data = new Dictionary<string, string>();
						data.Add("id", all_users[ids[i]]._Id);
						data.Add("name", all_users[ids[i]]._Alias);
						result.Add(ids[i], data);
					}
				}
				completionHandler(string.Empty, result);
            }
		}
		else // 20% Fail
		{
			if(completionHandler != null)
			{
				 completionHandler("IDFacebookBinding -> graphRequest -> Failed!", null);
			}
		}
		
		Destroy(this.gameObject);
	}
	#endregion Graph Requests
	#region Load from file
	/// <summary>
	/// Loads the users list from file.
	/// </summary>
	/// <returns>The users list from file.</returns>
	/// <param name="strFileName">String file name.</param>
	private List<IDSocialUserData> LoadUsersListFromFile(string strFileName)
	{
   		if (File.Exists(Application.dataPath + "/DebugStuff/" + strFileName))
        {
			// A missing file, or a decode that returns null, falls through to an empty list, so
			// callers never receive null.
			List<IDSocialUserData> users = Prime31.Json.decode<List<IDSocialUserData>>(System.IO.File.ReadAllText(Application.dataPath + "/DebugStuff/" + strFileName));
			if (users != null)
			{
				return users;
			}
		}
		return new List<IDSocialUserData>();
	}
	/// <summary>
	/// Loads the users dictionary from file.
	/// </summary>
	/// <returns>The users dictionary from file.</returns>
	/// <param name="strFileName">String file name.</param>
	private Dictionary<string, IDSocialUserData> LoadUsersDictionaryFromFile(string strFileName)
	{
		Dictionary<string, IDSocialUserData> users = new Dictionary<string, IDSocialUserData>();
   		if (File.Exists(Application.dataPath + "/DebugStuff/" + strFileName))
        {
			List<IDSocialUserData> loaded_list = Prime31.Json.decode<List<IDSocialUserData>>(System.IO.File.ReadAllText(Application.dataPath + "/DebugStuff/" + strFileName));
			if (loaded_list != null)
			{
				for(int i=0; i<loaded_list.Count; i++)
				{
					// Entries are keyed by _Id; two file entries with the same id make Add throw.
					users.Add(loaded_list[i]._Id, loaded_list[i]);
				}
			}
		}
		return users;
	}
	#endregion
	#region Avatar
    public static void RetrieveUserAvatar(string strUserId, IDFacebookWrapper.EAvatarSize eAvatarSize)
    {
        GameObject obj = new GameObject();
        IDFacebookBinding binding = obj.AddComponent<IDFacebookBinding>();
        binding.ObjRetrieveUsersAvatar(strUserId);
    }
    private void ObjRetrieveUsersAvatar(string strUserId)
    {
        StartCoroutine(RetrieveUsersAvatarCoroutine(strUserId));
    }
    IEnumerator RetrieveUsersAvatarCoroutine(string strUserId)
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
		
		/// JUST USE BY DEBUG
		string path = UnityEngine.Application.dataPath + "/DebugStuff/avatar_" + strUserId + ".png";
        // Success needs the local file avatar_<id>.png to exist and a draw below 0.8. When the
        // file is missing, no draw is taken and the failure event fires. On success, the event
        // carries the local file path.
        if (File.Exists(path) && UnityEngine.Random.value < 0.8f) // 80% Success
        {
            if (EventRetrieveUserAvatarSuccess != null)
            {
                EventRetrieveUserAvatarSuccess(path);
            }
        }
        else
        {
            if (EventRetrieveUserAvatarFailed != null)
            {
                EventRetrieveUserAvatarFailed("IDFacebookBinding -> EventRetrieveUserAvatarFailed -> Failed!");
            }
        }

        Destroy(this.gameObject);
    }
    #endregion Avatars
	#region Retrieve Users
	public static void RetrieveUsersData(string[] strPlayerIdArray)
	{
		GameObject obj = new GameObject();
        IDFacebookBinding binding = obj.AddComponent<IDFacebookBinding>();
        binding.ObjRetrieveUsersData(strPlayerIdArray);
    }
    private void ObjRetrieveUsersData(string[] strUsersIdArray)
    {
        StartCoroutine(RetrieveUsersDataCoroutine(strUsersIdArray));
    }
    IEnumerator RetrieveUsersDataCoroutine(string[] strUsersIdArray)
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
		
		/// JUST USE BY DEBUG
		if (UnityEngine.Random.value < 0.8f) // 80% Success
		{
			// Looks ids up in FB_Players.txt rather than in the friends file.
			Dictionary<string, IDSocialUserData> all_list = LoadUsersDictionaryFromFile("FB_Players.txt");
			List<IDSocialUserData> current_list = new List<IDSocialUserData>();
			for(int i=0; i<strUsersIdArray.Length; i++)
			{
				// Unknown ids are dropped without notice. The result follows the request order,
				// and an id asked for twice appears twice. A request that matches nothing still
				// succeeds with an empty list.
				if( all_list.ContainsKey(strUsersIdArray[i]) )
				{
					current_list.Add(all_list[strUsersIdArray[i]]);
				}
			}
			if(EventRetrieveUsersDataSuccess != null)
			{
				EventRetrieveUsersDataSuccess(current_list);
			}
		}
		else // 20% Fail
		{
			if(EventRetrieveUsersDataFailed != null)
			{
				EventRetrieveUsersDataFailed("IDFacebookBinding -> RetrieveUsersData -> Failed!");
			}
		}
		
		Destroy(this.gameObject);
	}
	#endregion
}
