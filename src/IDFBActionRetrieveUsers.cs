/*
 * Looks up names for a given list of user IDs with one graph request and builds a user record for
 * each. Unless the avatar size is none, it then fetches their pictures through a child
 * IDFBActionRetrieveAvatars before reporting the list. Start checks login, connectivity and that
 * IDs were given, RetrieveUsers sends the request, and EvRetrievePlayersDataCompleted parses the
 * reply. The child action works on the same m_vUsers list, so its textures land on the records
 * this action reports. Picture failures do not fail the lookup, because both child outcomes report
 * the users as success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Prime31;
using UnityEngine;

/// <summary>
/// Monopoly Class IDFBActionRetrieveUsers.
/// </summary>
public class IDFBActionRetrieveUsers : IDFBAction
{  
    protected int m_nAvatarIndex;
    /// <summary>
    /// The child avatar action, set by its own constructor through the ref parameter. Dispose
    /// detaches and disposes it.
    /// </summary>
    protected IDFBActionRetrieveAvatars m_ActionRetrieveAvatar = null;
    /// <summary>
    /// Collects the parsed users. The same instance goes to the child action; listeners get a copy.
    /// </summary>
    protected List<IDSocialUserData> m_vUsers = new List<IDSocialUserData>();
    
    private string[] m_tUsersID;
    private IDFacebookWrapper.EAvatarSize m_eRetrieveAvatar = IDFacebookWrapper.EAvatarSize.large;
    
    public event Action<List<IDSocialUserData>> EventSuccess;
    public event Action<IDFBError.EErrorCode> EventFailed;
    
    /**
     *  Function IDFBActionRetrieveUsers
     *  Create a new Instance of IDFBActionRetrieveUsers.
     *  \n
     *  tUsersID      (string[])Ids of users to request.
     *  action        (ref IDFBActionRetrieveUsers)Refernce to target action.
     */
    public IDFBActionRetrieveUsers(string[] tUsersID, IDFacebookWrapper.EAvatarSize eAvatarSize, ref IDFBActionRetrieveUsers action, Action<List<IDSocialUserData>> eventSuccess, Action<IDFBError.EErrorCode> eventFailed, Action<IDFBAction> eventCompleted)
        : base(eventCompleted)
    {
        action = this;
        m_eRetrieveAvatar = eAvatarSize;
        m_tUsersID = tUsersID;

        EventSuccess += eventSuccess;
        EventFailed += eventFailed;
    }
    
    /**
     *  Function RetrieveUsers
     *  Retrieve Data Users.
     *  \n
     *
     */
    protected void RetrieveUsers()
    {
        Dictionary<string, object> dConfigUserArgs = new Dictionary<string, object>();
        // All IDs go into one request as a comma-separated ids parameter. For example, {"10","20"}
        // becomes "10,20".
        dConfigUserArgs.Add("ids", string.Join(",", m_tUsersID));
        
        // An empty graph path with the ids parameter asks for several objects at once, and the
        // reply is a JSON object keyed by ID.
        Facebook.instance.graphRequest("", HTTPVerb.GET, dConfigUserArgs, EvRetrievePlayersDataCompleted);
    }
    
    /**
     *  Function EvRetrievePlayersData
     *  Handle callback download users data.
     *  \n
     *  strError     (string)Returns error. Null if success.
     *  vData        (object)All Users from request.
     */
    private void EvRetrievePlayersDataCompleted(string strError, object vData)
    {
        // Only a null result counts as failure here. When data is present, the error text is not
        // checked.
        if (vData != null)
        {
            try
            {
                JsonObject jGraphResponse = Json.decode<JsonObject>(vData.ToString());
                foreach (KeyValuePair<string, object> item in jGraphResponse)
                {
                    // Each value is expected to be an object with an id and a name. Any other
                    // shape throws and goes to EvRetrieveUsersFailed, which completes the action.
                    Dictionary<string, object> dResponse = ((Dictionary<string,object>)item.Value);
                    string strPlayerId = dResponse["id"].ToString();

                    // Entries with an empty id are skipped, so the list can be shorter than the ID
                    // array.
                    if (!string.IsNullOrEmpty(strPlayerId))
                    {
                        string strPlayerName = dResponse["name"].ToString();
                        m_vUsers.Add(new IDSocialUserData(strPlayerId, strPlayerName, false));
                    }                    
                }
                
                EvRetrieveUsersSuccees();
            }
            catch (Exception e)
            {
                EvRetrieveUsersFailed(e.Message);
            }
        }
        else
        {
            EvRetrieveUsersFailed(strError);
        }
    }

    /**
     *  Function EvRetrieveUsersSuccees
     *  Handle callback download users success.
     *  \n
     */
    protected void EvRetrieveUsersSuccees()
    {

        // Avatars are skipped when no user was found or the requested size is none. Otherwise
        // completion waits for the child action.
        if (m_vUsers.Count == 0 || m_eRetrieveAvatar == IDFacebookWrapper.EAvatarSize.none)
        {
            if (EventSuccess != null)
            {
                EventSuccess(new List<IDSocialUserData>(m_vUsers));
            }

            EvCompleted();
        }
        else
        {
            // The ref argument stores the new action in m_ActionRetrieveAvatar before Start is
            // called on it. No completion callback is passed, so the child's end is seen only
            // through its success and failure events.
            new IDFBActionRetrieveAvatars(m_vUsers, m_eRetrieveAvatar, ref m_ActionRetrieveAvatar, null, EvRetrieveAvatarsSuccess, EvRetrieveAvatarsFailed);
            m_ActionRetrieveAvatar.Start();
        }

    }

    /**
     *  Function EvRetrieveUsersFailed
     *  Handle callback download users failed.
     *  \n
     *  strError     (string) Error message if failed.
     */
    protected void EvRetrieveUsersFailed(string strError)
    {
        // The error text is not parsed. The code reflects the login and connection state at this
        // moment, with UNKNOWN otherwise.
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
     *  Function EvRetrieveAvatarsSuccess
     *  Handle callback download avatars success.
     *  \n
     *  action       (IDFBActionRetrieveAvatars)Finished avatars action.
     */
    protected void EvRetrieveAvatarsSuccess(IDFBActionRetrieveAvatars action)
    {
        if (EventSuccess != null)
        {
            EventSuccess(new List<IDSocialUserData>(m_vUsers));
        }
        EvCompleted();
    }

    /**
     *  Function EvRetrieveAvatarsFailed
     *  Handle callback download avatars failed.
     *  \n
     *  eErrorCode    (IDFBError.EErrorCode) Error code if failed.
     */
    protected void EvRetrieveAvatarsFailed(IDFBError.EErrorCode eErrorCode, IDFBActionRetrieveAvatars action)
    {
        // An avatar failure still reports the users, since their names are valid even without
        // pictures.
        if (EventSuccess != null)
        {
            EventSuccess(new List<IDSocialUserData>(m_vUsers));
        }
        EvCompleted();
    }
    
    /**
     *  Function LoadTexture
     *  Load a texture.
     *  \n
     *  strPath      (string) Image path.
     *  Return       (Texture2D)Texture loaded.
     */
    protected Texture2D LoadTexture(string strPath)
    {
        // Reads an image file into a texture. A file that cannot be read is logged and gives null,
        // and an image narrower than 64 pixels also gives null.
        Texture2D imgTexture = null;
        try
        {
            byte[] imageBytes = File.ReadAllBytes(strPath);
            if (imageBytes != null)
            {
                imgTexture = new Texture2D(128, 128, TextureFormat.ARGB32, false);
                imgTexture.LoadImage(imageBytes);
            }
            
            if (imgTexture != null && imgTexture.width < 64)
            {
                imgTexture = null;
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Nie udalo sie zaladowac zdjecie gracza " + strPath + "\n" + e.Message);
            return imgTexture;
        }
        
        return imgTexture;
    }


    /**
     *  Function Dispose.
     *  Dispose all IDFBAction variables. By default is called by class IDFBActionManager.
     *  \n
     *
     */
    public override void Dispose()
    {
        // The child's handlers are removed before it is disposed, so it cannot call back into this
        // disposed action.
        if (m_ActionRetrieveAvatar != null)
        {
            m_ActionRetrieveAvatar.EventSuccess -= EvRetrieveAvatarsSuccess;
            m_ActionRetrieveAvatar.EventFailed -= EvRetrieveAvatarsFailed;
            m_ActionRetrieveAvatar.Dispose();
            m_ActionRetrieveAvatar = null;
        }

        // The list is shared with the child, so clearing it also empties the child's reference.
        // Listeners hold their own copies.
        if (m_vUsers != null)
        {
            m_vUsers.Clear();
            m_vUsers = null;
        }
        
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
                if (m_tUsersID.Length > 0)
                {
                    RetrieveUsers();
                }
                else
                {
                    if (EventSuccess != null)
                    {
                        EventSuccess(new List<IDSocialUserData>());
                    }
                    EvCompleted();
                }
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
