/*
 * Downloads profile pictures for a list of users one at a time, stores each on its user record and
 * caches the image bytes on the device. When a download fails, it falls back to the cached copy.
 * Start checks login and connectivity, RetrieveAvatars picks the size and storage folder, and the
 * DownloadAvatar coroutine walks the list using m_nCurrentUserIndex. The list is the caller's own
 * instance and is changed in place, so results are read through Users or the caller's reference.
 * When the walk ends, success is reported however many pictures were obtained.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Monopoly Class IDFBActionRetrieveAvatars.
/// Download avatars on http://graph.facebook.com based of Facebook IDs app-scoped. Avatars are cached in Application.PersistentDataPath.
/// </summary>
public class IDFBActionRetrieveAvatars : IDFBAction
{
    public event Action<IDFBActionRetrieveAvatars> EventSuccess;
    public event Action<IDFBError.EErrorCode, IDFBActionRetrieveAvatars> EventFailed;

    /// <summary>
    /// Position of the next user to process. The coroutine advances it once per user, and it is not
    /// reset.
    /// </summary>
    private int m_nCurrentUserIndex;
    private List<IDSocialUserData> m_vSocialUsers;
    private string m_strSize = string.Empty;
    private string m_strStoragePath = string.Empty;
    private IDFacebookWrapper.EAvatarSize m_eAvatarSize = IDFacebookWrapper.EAvatarSize.large;
    
    /**
     *  Function IDFBActionRetrieveAvatars
     *  Create a new Instance of IDFBActionRetrieveAvatars.
     *  \n
     *
     */
    public IDFBActionRetrieveAvatars(List<IDSocialUserData> vSocialUsers, IDFacebookWrapper.EAvatarSize eAvatarSize,
                                     ref IDFBActionRetrieveAvatars action, Action<IDFBAction> eventCompleted,
                                     Action<IDFBActionRetrieveAvatars> eventSuccess, Action<IDFBError.EErrorCode, IDFBActionRetrieveAvatars> eventFailed)
                                     :base(eventCompleted)
    {
        // Puts the new instance into the caller's variable before Start, so the caller can hold it
        // and dispose it later.
        action = this;
        m_vSocialUsers = vSocialUsers;
        m_eAvatarSize = eAvatarSize;
        EventSuccess += eventSuccess;
        EventFailed += eventFailed;
    }

    /**
     *  Function RetrieveAvatars
     *  Request to facebook the avatars profiles.
     *  \n
     *
     */
    protected void RetrieveAvatars()
    {
        // An empty list completes at once with success, without starting the coroutine.
        if (m_vSocialUsers.Count > 0)
        {
            m_strSize = GetSize(m_eAvatarSize);
            // Cached files are named by user ID under this folder. For example, user 42 is stored
            // as .../Avatars/42.jpg.
            m_strStoragePath = Application.persistentDataPath + "/Avatars/";

            TSingleton<CoroutineManager>.singleton.StartCoroutine(DownloadAvatar());
        }
        else
        {
            if (EventSuccess != null)
            {
                EventSuccess(this);
            }
            EvCompleted();
        }
    }
    
    /**
     *  Function GetSize
     *  Get size of Avatar.
     *  \n
     *  eAvatarSize     (AvatarSize)Size Avatar.
     */
    private string GetSize(IDFacebookWrapper.EAvatarSize eAvatarSize)
    {
        // Maps the size to a query suffix: large and square both request 128x128, while normal and
        // any other value request 64x64.
        switch (eAvatarSize)
        {
            case IDFacebookWrapper.EAvatarSize.large:
                return "/picture?width=128&height=128";
            case IDFacebookWrapper.EAvatarSize.normal:
                return "/picture?width=64&height=64";
            case IDFacebookWrapper.EAvatarSize.square:
                return "/picture?width=128&height=128";
            default:
                return "/picture?width=64&height=64";
        }
    }

    /**
     *  Function DownloadAvatar.
     *  Corotine to download avatars.
     *  \n
     */
    protected IEnumerator DownloadAvatar()
    {
        while (m_nCurrentUserIndex < m_vSocialUsers.Count)
        {
            string strPlayerID = m_vSocialUsers[m_nCurrentUserIndex]._Id;
            string strAvatarPath = "http://graph.facebook.com/" + strPlayerID + m_strSize;

            WWW www = new WWW(strAvatarPath);
            // Yielding the request suspends the coroutine until the download finishes.
            yield return www;

            // The wait loop below allows at most about 4 seconds of frame time while the request
            // is still running, then carries on with whatever state the request has.
            float elapsedTime = 0.0f;
            Texture2D tex = null;
            while (!www.isDone)
            {
                elapsedTime += Time.deltaTime;
                if (elapsedTime >= 4.0f)
                {
                    break;
                }
                yield return null;
            }

            // A download counts only when there is no error, a texture exists and the ID is not
            // empty. Otherwise the cached file is tried.
            if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(strPlayerID) && (tex = www.texture))
            {

                m_vSocialUsers[m_nCurrentUserIndex].Avatar = tex;
                string image_storage_path = m_strStoragePath + strPlayerID + ".jpg";
                try
                {
                    // The folder is created if missing and the path is recorded after the write.
                    // If writing throws, the exception is logged, the loop continues and the
                    // texture already assigned stays on the user.
                    Directory.CreateDirectory(m_strStoragePath);
                    File.WriteAllBytes(image_storage_path, www.bytes);
                    m_vSocialUsers[m_nCurrentUserIndex]._AvatarPath = (image_storage_path);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Nie udalo sie zapisac zdjecie gracza " + image_storage_path + "\n" + e.Message);
                }
            }
            else if (!string.IsNullOrEmpty(strPlayerID))
            {
                // If there is no cached file or it is unusable, this returns null and the user's
                // existing Avatar is left as it was.
                tex = LoadAvatarFromLocalStorage(m_strStoragePath + strPlayerID + ".jpg");
            }

            if (tex != null)
            {
                m_vSocialUsers[m_nCurrentUserIndex].Avatar = tex;
            }

            www.Dispose();
            ++m_nCurrentUserIndex;
        }

        // Success is reported even if every download and cache lookup failed. EventFailed is
        // raised only from Start.
        if (EventSuccess != null)
        {
            EventSuccess(this);
        }

        EvCompleted();
    }
    
    
    /**
     *  Function LoadAvatarFromLocalStorage.
     *  Load Avatar from persistent storage.
     *  \n
     *  strImagePath       (string)Avatar Path.
     *  Returns Loaded avatar. On Failed will return null.
     */
    protected Texture2D LoadAvatarFromLocalStorage(string strImagePath)
    {
        Texture2D imgTexture = null;
        
        if (!string.IsNullOrEmpty(strImagePath) && File.Exists(strImagePath))
        {
            try
            {
                byte[] imageBytes = File.ReadAllBytes(strImagePath);
                if (imageBytes != null)
                {
                    // The 128x128 size is only a starting value, because LoadImage replaces it
                    // with the image's own dimensions.
                    imgTexture = new Texture2D(128, 128, TextureFormat.ARGB32, false);
                    imgTexture.LoadImage(imageBytes);
                }
                
                // Images narrower than 64 pixels are rejected, and their texture is destroyed so
                // it is not left allocated.
                if (imgTexture != null && imgTexture.width < 64)
                {
                    UnityEngine.Object.Destroy(imgTexture);
                    imgTexture = null;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Nie udalo sie zaladowac zdjecie gracza " + strImagePath + "\n" + e.Message);
                return null;
            }
        }
        
        return imgTexture;
    }

    /**
     *  Get Property Users.
     */
    public List<IDSocialUserData> Users
    {
        // The same list instance that was passed in, with Avatar and _AvatarPath filled in where
        // possible.
        get { return m_vSocialUsers; }
    }

    /**
     *  Function Start.
     *  Start invoke Action to request iOS plugin.
     *  \n
     */
    public override void Start()
    {
        base.Start();
        if (IDFacebookWrapper.singleton.IsLoggedIn)
        {
            if (SystemManager.IsInternetConnection)
            {
                RetrieveAvatars();
            }
            else
            {
                if (EventFailed != null)
                {
                    EventFailed(IDFBError.EErrorCode.NO_INTERNET_CONNECTION, this);
                }

                EvCompleted();
            }
        }
        else
        {
            if (EventFailed != null)
            {
                EventFailed(IDFBError.EErrorCode.NOT_LOGGED_IN, this);
            }

            EvCompleted();
        }
    }
}
