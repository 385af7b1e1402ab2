/*
 * One row in a friend-suggestion list. It has an added and a not-added variant, each with a
 * platform layout and a Facebook layout. Init fills both variants from the friend data. The
 * Facebook layout is used when FacebookAlias is non-empty, the invite icons follow
 * bFromInvitation, and an avatar prefab goes into each avatar root. AddedToFriendsList switches
 * which variant shows, and Init always resets it to not added.
 */
using UnityEngine;
using TWCore;

public class SuggestedFriendScrollSlot 
    : MonoBehaviour
{
    [Header("Not Added To The List")]
    public GameObject _NotAddedRoot;
    public GameObject _NotAddedPlatformRoot;
    public GameObject _NotAddedFacebookRoot;
	public Transform _NotAddedAvatarRoot;
    public TextMesh _NotAddedPlatformAlias;
    public TextMesh _NotAddedFacebookAlias;
    public TextMesh _NotAddedFacebookPlatformAlias;
    public TButtonSFR _BtnAdd;

    [Header("Added To The List")]
    public GameObject _AddedRoot;
    public GameObject _AddedPlatformRoot;
    public GameObject _AddedFacebookRoot;
	public Transform _AddedAvatarRoot;
    public TextMesh _AddedPlatformAlias;
    public TextMesh _AddedFacebookAlias;
    public TextMesh _AddedFacebookPlatformAlias;

    [Header("Icons")]
    public GameObject _IconPlatform;
    public GameObject _IconPlatformInvite;
    public GameObject _IconPlatformAdded;
    public GameObject _IconPlatformInviteAdded;
    [Header("Icons")]
    public GameObject _SeparatorAdded;
    public GameObject _SeparatorNotAdded;
       
	private IDServiceFriendData m_pSelectedFriendData = null; public IDServiceFriendData FriendData { get { return m_pSelectedFriendData; } }

    /// <summary>
    /// Write-only; switches the separator in both variants together.
    /// </summary>
    public bool SeparatorVisible
    {
        set
        {
            _SeparatorAdded.SetActive(value);
            _SeparatorNotAdded.SetActive(value);
        }
    }

    public bool Visible
    {
        set
        {
            gameObject.SetActive(value);
        }
    }

    public bool AddedToFriendsList
    {
        // Reads the added root's own active flag, so it reflects the last value set even while the
        // slot itself is hidden.
        get { return _AddedRoot.activeSelf; }
        set
        {
            _AddedRoot.SetActive(value);
            _NotAddedRoot.SetActive(!value);
        }
    }

	public void Init(IDServiceFriendData pFriendData, bool bFromInvitation)
    {
        m_pSelectedFriendData = pFriendData;
        // With null data, the texts, icons and avatars keep their previous contents, and only the
        // added state is reset.
        if (m_pSelectedFriendData != null)
        {
            bool bIsFacebookRoot = !string.IsNullOrEmpty(m_pSelectedFriendData.FacebookAlias);
            _NotAddedPlatformRoot.SetActive(!bIsFacebookRoot);
            _NotAddedFacebookRoot.SetActive(bIsFacebookRoot);
            _AddedPlatformRoot.SetActive(!bIsFacebookRoot);
            _AddedFacebookRoot.SetActive(bIsFacebookRoot);

            _NotAddedPlatformAlias.text = m_pSelectedFriendData.PlatformAlias.ToUpper();
            // FacebookAlias is upper-cased even for the platform layout, so it must not be null;
            // an empty string passes.
            _NotAddedFacebookAlias.text = m_pSelectedFriendData.FacebookAlias.ToUpper();
            _NotAddedFacebookPlatformAlias.text = m_pSelectedFriendData.PlatformAlias.ToUpper();
            _AddedPlatformAlias.text = m_pSelectedFriendData.PlatformAlias.ToUpper();
            _AddedFacebookAlias.text = m_pSelectedFriendData.FacebookAlias.ToUpper();
            _AddedFacebookPlatformAlias.text = m_pSelectedFriendData.PlatformAlias.ToUpper();

			_IconPlatform.SetActive(!bFromInvitation);
            _IconPlatformInvite.SetActive(bFromInvitation);
            _IconPlatformAdded.SetActive(!bFromInvitation);
            _IconPlatformInviteAdded.SetActive(bFromInvitation);

			// The prefab is looked up once for each root, and SetAvatar parents whatever object
			// comes back after clearing that root's old children.
			SetAvatar(_NotAddedAvatarRoot, TSingleton<AvatarsManager>.singleton.GetAvatarPrefab(m_pSelectedFriendData.AvatarId));
			SetAvatar(_AddedAvatarRoot, TSingleton<AvatarsManager>.singleton.GetAvatarPrefab(m_pSelectedFriendData.AvatarId));
        }
        AddedToFriendsList = false;
    }

	private void SetAvatar(Transform _AvatarRoot, GameObject goAvatar)
    {
        if (_AvatarRoot != null)
        {
            // Destroy runs at the end of the frame, so children stay in place and the indices stay
            // valid through the loop.
            for (int childIndex = 0; childIndex < _AvatarRoot.childCount; ++childIndex)
            {
                Destroy(_AvatarRoot.GetChild(childIndex).gameObject);
            }
            if (goAvatar != null)
            {
                goAvatar.transform.SetParent(_AvatarRoot, false);
            }
        }
    }
}
