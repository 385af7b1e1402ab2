/*
 * Fetches the player's full social-network friend list and reports it as a new dictionary keyed by
 * friend ID, or reports an error code. Start checks login and connectivity, getFriends answers in
 * EvRetrevieFriendsCompleted, and each branch handler fires one event and calls EvCompleted. When
 * the list comes back empty, the granted permissions are queried to tell a truly empty list from a
 * missing user_friends permission. Unlike the app-friends action, nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

/// <summary>
/// Monopoly Class IDFBActionRetrieveFriends.
/// </summary>
public class IDFBActionRetrieveFriends : IDFBAction
{
    public event Action<Dictionary<string, IDSocialUserData>> EventSuccess;
    public event Action<IDFBError.EErrorCode> EventFailed;

    /**
     *  Function IDFBActionRetrieveFriends
     *  Create a new Instance of IDFBActionRetrieveFriends.
     *  \n
     *
     */
    public IDFBActionRetrieveFriends(Action<IDFBAction> eventCompleted, Action<Dictionary<string, IDSocialUserData>> eventSuccess, Action<IDFBError.EErrorCode> eventFailed)
        : base(eventCompleted)
    {
        EventSuccess += eventSuccess;
        EventFailed += eventFailed;
    }

    /**
     *  Function RetrieveFriends
     *  Performs a download of all friends.
     *  \n
     *
     */
    private void RetrieveFriends()
    {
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
        // A null result with no error text still counts as a failure.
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
            // Built fresh for each response and not stored by the action.
            Dictionary<string, IDSocialUserData> vAppFriends = new Dictionary<string, IDSocialUserData>();

            for (int i = 0; i < vFriends.data.Count; ++i)
            {
                // A repeated ID keeps its first name and picture URL.
                if (!vAppFriends.ContainsKey(vFriends.data[i].id))
                {
                    vAppFriends.Add(vFriends.data[i].id, new IDSocialUserData(vFriends.data[i].id, vFriends.data[i].name, "http://graph.facebook.com/" + vFriends.data[i].id + "/picture?width=128&height=128", true));
                }
            }

            if (EventSuccess != null)
            {
                EventSuccess(vAppFriends);
            }

            EvCompleted();
        }
        else
        {
            // For an empty list, the permission check chooses between an empty success and
            // PERMISSION_DENIED.
            Facebook.instance.getSessionPermissionsOnServer(EvRetrievePermissionsCompleted);
        }
    }

    /**
     *  Function EvRetrieveFriendsFailed
     *  Handle callback download friends failed.
     *  \n
     *  strError      (string) Error message if failed.
     */
    protected void EvRetrieveFriendsFailed(string strError)
    {
        // The error text is ignored. The code comes from the current state, checked in order:
        // login, then connection, otherwise UNKNOWN.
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
        if (string.IsNullOrEmpty(strError))
        {
            // A granted permission means the player simply has no friends in the list, so an empty
            // dictionary is reported as success.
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
            // Errors from the permission query get the same classification as a failed friend
            // download.
            EvRetrieveFriendsFailed(strError);
        }
    }
	
    /**
     *  Function Dispose.
     *  Dispose all IDFBAction variables. By default is called by class IDFBActionManager.
     *  \n
     *
     */
    public override void Dispose()
    {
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
        // Every branch ends in EvCompleted, either directly or after the asynchronous callbacks
        // finish.
        base.Start();
        if (IDFacebookWrapper.singleton.IsLoggedIn)
        {
            if (SystemManager.IsInternetConnection)
            {
                RetrieveFriends();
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
