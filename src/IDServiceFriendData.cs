using System;
using System.Collections.Generic;

using Prime31;

/// <summary>
/// Holds persistent data for a friend since the same friend might be visited several times between
/// each refresh
/// </summary>
public class IDServiceFriendData
{
    /// <summary>
    /// Describes if there is a friendship relationship between the owner of this data and this friend
    /// </summary>
    public enum EFriendState
    { 
        UNKNOWN = 0,
        NOT_A_FRIEND = 1, // Suggested friends for example
        REAL_FRIEND = 2,
        NOT_CONNECTED_TO_IDGAMESERVICES = 3
    }

    #region Fields

    private string m_strId = string.Empty;
    private string m_strAlias = string.Empty;
    private string m_strFacebookAlias = string.Empty;
    private string m_strLeaderboardID = string.Empty;

    private EFriendState m_eFriendshipStatus;
    private int m_nAvatarId = 0;
    private int m_nValue = 0;
    private int m_nRank = 0;
    #endregion
    
    #region Constructor
    public IDServiceFriendData()
    {
    }
    public IDServiceFriendData(string strId, string strAlias, int nAvatarId = 0)
    {
        m_strId = strId;
        m_strAlias = strAlias;
        m_nAvatarId = nAvatarId;
    }
    #endregion
    
    #region properties

    public string Id { get { return m_strId; } private set { m_strId = value; } }
    public string Alias { get { return PlatformAlias; } }

    /// <summary>
    /// Gets or sets the name of the user on Facebook.
    /// </summary>
    /// <value>The name of the facebook.</value>
    public string FacebookAlias { get { return m_strFacebookAlias; } set { m_strFacebookAlias = value; } }

    /// <summary>
    /// Gets or sets the name of the user on platform (Facebook, GameCenter or GooglePlay).
    /// </summary>
    /// <value>The name of the platform.</value>
    public string PlatformAlias { get { return m_strAlias; } set { m_strAlias = value; } }

    public int AvatarId { get { return m_nAvatarId; } set { m_nAvatarId = value; } }
    public int Value { get { return m_nValue; } set { m_nValue = value; } }
    public int Rank { get { return m_nRank; } set { m_nRank = value; } }

    public string LeaderboardID { get { return m_strLeaderboardID; } set { m_strLeaderboardID = value; } }

    public bool IsRealFriend
    {
        get
        {
            return m_eFriendshipStatus == EFriendState.REAL_FRIEND;
        }
        set
        {
            m_eFriendshipStatus = value ? EFriendState.REAL_FRIEND : EFriendState.NOT_A_FRIEND;
        }
    }

    public EFriendState FriendshipStatus
    {
        get
        {
            return m_eFriendshipStatus;
        }
        set
        {
            m_eFriendshipStatus = value;
        }
    }
    #endregion

    #region network data serialization

    /// <summary>
    /// Pack this instance to a string, useful for saving in playerPref
    /// </summary>
    /// <returns>string</returns>
    public string Pack()
    {
        System.Collections.Hashtable hash = new System.Collections.Hashtable();

        hash.Add("id", Id);
        hash.Add("al", Alias);
        hash.Add("av", AvatarId.ToString());
        // do not store other informations

        return Json.encode(hash);
    }

    public void UnPack(string data)
    {
        try
        {
            Dictionary<string,object> dictionary = Json.decode(data) as Dictionary<string,object>;
            m_strId = dictionary["id"].ToString();
            m_strAlias = dictionary["al"].ToString();
            m_nAvatarId = int.Parse(dictionary["av"].ToString());
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e);
        }
    }

    #endregion
}
