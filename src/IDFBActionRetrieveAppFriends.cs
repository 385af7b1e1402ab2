/*
 * Fetches the logged-in player's social-network friends and reports them as a dictionary keyed by
 * friend ID, or reports an error code. Start checks login and connectivity, then getFriends
 * answers in EvRetrevieFriendsCompleted, which splits into a success branch and a failure branch.
 * An empty friend list is not treated as a failure at once: the session permissions are fetched,
 * and the outcome depends on whether user_friends was granted. A second path,
 * EvRetrieveAppFriendsCompleted, takes a JSON score list and narrows the stored dictionary to the
 * friends that have scores. Every path fires at most one of the two events and then calls
 * EvCompleted once.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

/// <summary>
/// Monopoly Class IDFBActionRetrieveAppFriends.
/// </summary>
public class IDFBActionRetrieveAppFriends : IDFBAction
{
    public event Action<Dictionary<string, IDSocialUserData>> EventSuccess;
    public event Action<IDFBError.EErrorCode> EventFailed;

    /// <summary>
    /// Friends keyed by ID. The friend download fills it, and EvRetrieveAppFriendsSuccess may later
    /// replace it with the scored subset, so both paths share this field.
    /// </summary>
    private Dictionary<string, IDSocialUserData> m_vAppFriends;
    private string m_strLeaderboardID;

    /**
     *  Function IDFBActionRetrieveAppFriends
     *  Create a new Instance of IDFBActionRetrieveAppFriends.
     *  \n
     *
     */
    public IDFBActionRetrieveAppFriends(string strLeaderboardID, Action<IDFBAction> eventCompleted, Action<Dictionary<string, IDSocialUserData>> eventSuccess, Action<IDFBError.EErrorCode> eventFailed)
        : base(eventCompleted)
    {
        m_strLeaderboardID = string.Empty;
        // Created here so the success handlers can add to it without a null check.
        m_vAppFriends = new Dictionary<string, IDSocialUserData>();
        m_strLeaderboardID = strLeaderboardID;
        EventSuccess += eventSuccess;
        EventFailed += eventFailed;
    }

    /**
     *  Function RetrieveAppFriends
     *  Performs a download of all friends that are playing the game.
     *  \n
     *
     */
    private void RetrieveAppFriends()
    {
        // The result arrives asynchronously in EvRetrevieFriendsCompleted, and nothing else
        // happens until then.
        Facebook.instance.getFriends(EvRetrevieFriendsCompleted);
    }

    /**
     *  Function EvRetrevieFriendsCompleted
     *  Handle callback download friends.
     *  \n
     *  strError     (string)Returns error.
     *  vFriends     (FacebookFriendsResult)All Friends from request.
     */
    private void EvRetrevieFriendsCompleted(string strError, FacebookFriendsResult vFriends)
    {
        // Success needs both an empty error and a non-null result, so an empty error with a null
        // result counts as a failure.
        if (string.IsNullOrEmpty(strError) && vFriends != null)
        {
            EvRetrieveFriendsSuccees(vFriends);
        }
        else
        {
            EvRetrieveFriendsFailed(strError);
        }
    }

    /**
     *  Function EvRetrieveFriendsSuccees
     *  Handle callback download friends success.
     *  \n
     *  vFriends     (FacebookFriendsResult)All Friends from request.
     */
    private void EvRetrieveFriendsSuccees(FacebookFriendsResult vFriends)
    {
        if (vFriends.data.Count > 0)
        {
            for (int i = 0; i < vFriends.data.Count; ++i)
            {
                // A repeated ID in the response keeps its first entry. An ID already stored by an
                // earlier call is not overwritten.
                if (!m_vAppFriends.ContainsKey(vFriends.data[i].id))
                {
                    m_vAppFriends.Add(vFriends.data[i].id, new IDSocialUserData(vFriends.data[i].id, vFriends.data[i].name, "http://graph.facebook.com/" + vFriends.data[i].id + "/picture?width=128&height=128", true));
                }
            }

            if (EventSuccess != null)
            {
                EventSuccess(m_vAppFriends);
            }

            EvCompleted();
        }
        else
        {
            // An empty list can mean the player has no friends or that the friend permission is
            // missing, so the granted permissions decide the outcome.
            Facebook.instance.getSessionPermissionsOnServer(EvRetrievePermissionsCompleted);
        }
    }

    /**
     *  Function EvRetrieveFriendsFailed
     *  Handle callback download friends failed.
     *  \n
     *  strError      (string) Error message if failed.
     */
    private void EvRetrieveFriendsFailed(string strError)
    {
        // The raw error text is not parsed. The code comes from the current state, checked in
        // order: not logged in first, then no connection, otherwise UNKNOWN.
        if (!IDFacebookWrapper.singleton.IsLoggedIn)
        {
            if (EventFailed != null)
            {
                EventFailed(IDFBError.EErrorCode.NOT_LOGGED_IN);
            }
        }
        else if (!SystemManager.IsInternetConnection)
        {
            if (EventFailed != null)
            {
                EventFailed(IDFBError.EErrorCode.NO_INTERNET_CONNECTION);
            }
        }
        else if (EventFailed != null)
        {
            EventFailed(IDFBError.EErrorCode.UNKNOWN);
        }

        EvCompleted();
    }

    /**
     *  Function EvRetrievePermissionsCompleted
     *  Handle callback retrieve permissions. Indicates friends request permission
     *  \n
     *  strError     (string)If there were a error returns a string with the error message.
     *  vPermissions (List<string>)Return all active permissions
     *  
     */
    protected void EvRetrievePermissionsCompleted(string strError, List<string> vPermissions)
    {
        // An error from the permission query falls through to EvRetrieveFriendsFailed, which
        // classifies it and completes the action.
        if (string.IsNullOrEmpty(strError))
        {
            // When the permission is granted, the list really is empty. Success is then reported
            // with a new empty dictionary rather than the stored one.
            if (vPermissions.Contains("user_friends"))
            {
                if (EventSuccess != null)
                {
                    EventSuccess(new Dictionary<string, IDSocialUserData>());
                }
                EvCompleted();
            }
            else
            {
                if (EventFailed != null)
                {
                    EventFailed(IDFBError.EErrorCode.PERMISSION_DENIED);
                }
                EvCompleted();
            }
        }
        else
        {
            EvRetrieveFriendsFailed(strError);
        }
    }

    /**
     *  Function EvRetrieveAppFriendsCompleted
     *  Handle callback download Application Friends
     *  \n
     *  bSuccess       (bool)Whether the request succeeded.
     *  jSon           (string)Returns a Json with all Scores.
     */
    private void EvRetrieveAppFriendsCompleted(bool bSuccess, string jSon)
    {
        // bSuccess selects the branch. On failure the jSon text is passed on as error text and
        // always produces UNKNOWN.
        if (bSuccess)
        {
            EvRetrieveAppFriendsSuccess(jSon);
        }
        else
        {
            EvRetrieveAppFriendsFailed(jSon);
        }
    }

    /**
     *  Function EvRetrieveAppFriendsSuccess
     *  Handle callback download friends success.
     *  \n
     *  jSon           (string)Returns a Json with all Scores.
     */
    private void EvRetrieveAppFriendsSuccess(string jSon)
    {
        // Expects a JSON array of objects, each with an id and a numeric val. Each element is
        // decoded again from its string form.
        JsonArray responses = null;
        try
        {
            responses = (JsonArray)Json.decode(jSon);
        }
        catch (Exception e)
        {
            responses = null;
            Debug.LogError("IDFBActionRetrieveAppFriends_Android -> EvRetrieveAppFriendsSuccess -> jsonDecode -> Failed " + e.Message);
        }
        if (responses != null)
        {
            Dictionary<string, IDSocialUserData> vAppFriends = new Dictionary<string, IDSocialUserData>();
            
            foreach (object response in responses)
            {
                JsonObject data = null;
                try
                {
                    data = (JsonObject)Json.decode(response.ToString());
                }
                catch (Exception e)
                {
                    data = null;
                    Debug.LogError("IDFBActionRetrieveAppFriends_Android -> EvRetrieveAppFriendsSuccess -> jsonDecode -> Failed " + e.Message);
                }
                
                if (data != null)
                {
                    string strFriendID = data["id"].ToString();
                    int nFriendScore = 0;

                    bool bIsIDValid = !string.IsNullOrEmpty(strFriendID);
                    // An entry is skipped when its val does not parse as an int or its id is
                    // empty.
                    bool bIsScoreValid = int.TryParse(data["val"].ToString(), out nFriendScore); 

                    if (bIsIDValid && bIsScoreValid)
                    {
                        // Only IDs already in the friend dictionary are kept, and their stored
                        // record gets the score in _Value. Example: with A, B and C stored, the
                        // array [{id:A,val:12},{id:D,val:5}] sets A's score to 12 and gives a
                        // result of just A, while D is ignored.
                        if (m_vAppFriends.ContainsKey(strFriendID))
                        {
                            m_vAppFriends[strFriendID]._Value = nFriendScore;
                            vAppFriends.Add(strFriendID, m_vAppFriends[strFriendID]);
                        }
                    }
                }
            }

            // If no entry matched, the full friend dictionary is reported unchanged instead of an
            // empty one.
            if (vAppFriends.Count > 0)
            {
                m_vAppFriends.Clear();
                m_vAppFriends = vAppFriends;
            }  

            if (EventSuccess != null)
            {
                EventSuccess(m_vAppFriends);
            }

            EvCompleted();
        }
        else
        {
            // Text that does not decode as a JSON array is reported as UNKNOWN.
            if (EventFailed != null)
            {
                EventFailed(IDFBError.EErrorCode.UNKNOWN);
            }

            EvCompleted();
        }
     
    }

    /**
     *  Function EvRetrieveAppFriendsFailed
     *  Handle callback download friends failed.
     *  \n
     *  strError      (string) Error message if failed.
     */
    private void EvRetrieveAppFriendsFailed(string strError)
    {
        if (EventFailed != null)
        {
            EventFailed(IDFBError.EErrorCode.UNKNOWN);
        }
        EvCompleted();
    }

    /**
     *  Function Dispose.
     *  Dispose all IDFBAction variables. By default is called by class IDFBActionManager.
     *  \n
     *
     */
    public override void Dispose()
    {
        // Clearing the handlers means any later callback finds the events null and notifies no
        // one.
        EventSuccess = null;
        EventFailed = null;
        base.Dispose();
    }
    
    /**
     *  Function Start.
     *  Start invoke Action to request iOS plugin.
     *  \n
     *
     */
    public override void Start()
    {
        // base.Start runs before the checks. Each early failure still calls EvCompleted, so the
        // action finishes.
        base.Start();
        if (IDFacebookWrapper.singleton.IsLoggedIn)
        {
            if (SystemManager.IsInternetConnection)
            {
                RetrieveAppFriends();
            }
            else
            {
                if (EventFailed != null)
                {
                    EventFailed(IDFBError.EErrorCode.NO_INTERNET_CONNECTION);
                }
                EvCompleted();
            }
        }
        else
        {
            if (EventFailed != null)
            {
                EventFailed(IDFBError.EErrorCode.NOT_LOGGED_IN);
            }
            EvCompleted();
        }
    }
}
