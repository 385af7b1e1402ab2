using System;
using UnityEngine;

/// <summary>
/// A user of the social network (the local player, a friend or any user looked up): id, name,
/// picture address and, once downloaded, the picture. The data are public fields so that the
/// Json helper can store the cached friends (IDFacebookWrapper, "CashedFBAppFriends") and read
/// them back; the picture itself is not stored.
/// </summary>
[Serializable]
public class IDSocialUserData
{
	public string	_Id;
	public string	_Alias;
	// Picture address; once downloaded, the path of the copy on the device.
	public string	_AvatarPath;
	public string	_Email;
	public long		_Score;
	// The friend's score on the current leaderboard.
	public long		_Value;
	public bool		_IsFriend;

	// The downloaded picture: not stored.
	[NonSerialized]
	public Texture2D Avatar;

	public IDSocialUserData()
	{
	}

	public IDSocialUserData(string strId, string strAlias, bool bIsFriend)
		: this(strId, strAlias, string.Empty, bIsFriend)
	{
	}

	public IDSocialUserData(string strId, string strAlias, string strAvatarPath, bool bIsFriend)
	{
		_Id = strId;
		_Alias = strAlias;
		_AvatarPath = strAvatarPath;
		_IsFriend = bIsFriend;
	}
}
