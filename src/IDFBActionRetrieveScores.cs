/*
 * Gathers scores for a given set of user IDs on one leaderboard and reports them as a map from
 * user ID to score. Every success and failure is tagged with the leaderboard ID, so one listener
 * can serve several leaderboards. Start checks login, connectivity and whether any IDs were given,
 * and an empty ID list succeeds at once with an empty map. EvRetrieveUsersScoresCompleted takes a
 * success flag and a JSON text, and EvRetrieveUsersScoresSuccess parses that text into the map
 * before completing.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class IDFBActionRetrieveScores : IDFBAction
{
    public event Action<string, Dictionary<string, long>> EventSuccess;
    public event Action<string, IDFBError.EErrorCode> EventFailed;

    /// <summary>
    /// IDs whose scores are wanted. An empty array short-circuits Start.
    /// </summary>
    private string[] m_tUsersID;
    private string m_strLeaderboardID = string.Empty;

    /**
     *  Function IDFBActionRetrieveScores
     *  Create a new Instance of IDFBActionRetrieveScores.
     *  \n
     *  tUsersID      (string[])Ids of users to request scores.
     *  action        (ref IDFBActionRetrieveScores)Refernce to target action.
     */
    public IDFBActionRetrieveScores(string[] tUsersID, string strLeaderboardID, ref IDFBActionRetrieveScores action,
        Action<string, Dictionary<string, long>> eventSuccess,
        Action<string, IDFBError.EErrorCode> eventFailed, 
        Action<IDFBAction> eventCompleted)
        : base(eventCompleted)
    {
        // Stores the instance in the caller's variable so it can be tracked before Start.
        action = this;
        m_strLeaderboardID = strLeaderboardID;
        m_tUsersID = tUsersID;
        EventSuccess += eventSuccess;
        EventFailed += eventFailed;
    }

    /**
     *  Function RetrieveScores
     *  Retrieve Score.
     *  \n
     *
     */
    private void RetrieveScores()
    {
    }

    private void EvRetrieveUsersScoresCompleted(bool bSuccess, string jSon)
    {
        // On failure the jSon argument carries error text, which is not inspected, and the result
        // is UNKNOWN.
        if (bSuccess)
        {
            EvRetrieveUsersScoresSuccess(jSon);
        }
        else
        {
            EvRetrieveAppFriendsFailed(jSon);
        }
    }

    private void EvRetrieveUsersScoresSuccess(string jSon)
    {
        // Expects a JSON array of objects, each holding an id and a numeric val. Each element is
        // decoded again from its string form.
        JsonArray responses = null;
        try
        {
            responses = (JsonArray)Json.decode(jSon);
        }
        catch (Exception e)
        {
            responses = null;
            Debug.LogError("IDFBActionRetrieveScores_Android -> EvRetrieveUsersScoresSuccess -> jsonDecode -> Failed " + e.Message);
        }

        if (responses != null)
        {
            Dictionary<string, long> vUsersScore = new Dictionary<string, long>();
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
                    Debug.LogError("IDFBActionRetrieveScores_Android -> EvRetrieveUsersScoresSuccess -> jsonDecode -> Failed " + e.Message);
                }

                if (data != null)
                {
                    string strFriendID = data["id"].ToString();
                    int nFriendScore = 0;

                    bool bIsIDValid = !string.IsNullOrEmpty(strFriendID);
                    // Scores are parsed as int and widened to long when stored. An entry is
                    // dropped if its value does not parse or its ID is empty.
                    bool bIsScoreValid = int.TryParse(data["val"].ToString(), out nFriendScore);

                    if (bIsIDValid && bIsScoreValid)
                    {
                        // If an ID repeats, the first score wins. For example,
                        // [{id:A,val:3},{id:A,val:9}] gives A=3.
                        if (!vUsersScore.ContainsKey(strFriendID))
                        {
                            vUsersScore.Add(strFriendID, nFriendScore);
                        }
                    }
                }
            }

            // The map may be empty when no entry was valid, and that still counts as success.
            if (EventSuccess != null)
            {
                EventSuccess(m_strLeaderboardID, vUsersScore);
            }

            EvCompleted();
        }
        else
        {
            // Text that does not decode as a JSON array is reported as UNKNOWN.
            if (EventFailed != null)
            {
                EventFailed(m_strLeaderboardID, IDFBError.EErrorCode.UNKNOWN);
            }

            EvCompleted();
        }

    }

    private void EvRetrieveAppFriendsFailed(string strError)
    {
        if (EventFailed != null)
        {
            EventFailed(m_strLeaderboardID, IDFBError.EErrorCode.UNKNOWN);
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
        base.Start();
        if (IDFacebookWrapper.singleton.IsLoggedIn)
        {
            if (SystemManager.IsInternetConnection)
            {
                // With no IDs there is nothing to ask for, so an empty map is reported as success.
                if (m_tUsersID.Length > 0)
                {
                    RetrieveScores();
                }
                else
                {
                    if (EventSuccess != null)
                    {
                        EventSuccess(m_strLeaderboardID, new Dictionary<string, long>());
                    }
                    EvCompleted();
                }
            }
            else
            {
                if (EventFailed != null)
                {
                    EventFailed(m_strLeaderboardID, IDFBError.EErrorCode.NO_INTERNET_CONNECTION);
                }
                EvCompleted();
            }
        }
        else
        {
            if (EventFailed != null)
            {
                EventFailed(m_strLeaderboardID, IDFBError.EErrorCode.NOT_LOGGED_IN);
            }
            EvCompleted();
        }
    }
}
