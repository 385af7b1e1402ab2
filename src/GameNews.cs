using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

/// <summary>
/// News about the player's friends, shown while a stage loads (HerokuStatistics.PrepareNews).
/// Stage adds it to each stage. When a stage is completed the news goes to the friends through
/// the server's cache (tag "&lt;friend id&gt;:NEWS", as FriendsManager sends friend requests);
/// at the start of a stage the news sent to this player is fetched and handed out one by one.
/// Only while the online config enables news and the player is signed in to the game's service.
/// </summary>
public class GameNews : MonoBehaviour
{
	private const string	NEWS_TAG				= ":NEWS";
	private const int		NEWS_STAGE_COMPLETED	= 0;
	private const int		MAX_NUM_NEWS			= 20;
	private const int		NEWS_EXPIRE_DAYS		= 7;

	private static GameNews		ms_Singleton	= null;

	public static GameNews singleton
	{
		get { return ms_Singleton; }
	}

	private Queue<cNewsData>	m_vNews			= new Queue<cNewsData>();

	//--------------------------------------------------
	// The next friend's news not yet shown, or null
	public cNewsData getNextNews()
	{
		if (m_vNews.Count == 0)
			return null;
		return m_vNews.Dequeue();
	}

	//--------------------------------------------------
	// Unity
	private void Awake()
	{
		if (ms_Singleton != null && ms_Singleton != this)
		{
			Destroy(this);
			return;
		}
		ms_Singleton = this;

		Stage.EventGameCompleted += EvGameCompleted;
	}

	private void OnDestroy()
	{
		if (ms_Singleton == this)
		{
			ms_Singleton = null;
			Stage.EventGameCompleted -= EvGameCompleted;
		}
	}

	private void Start()
	{
		if (IsOnline)
		{
			List<string> vTags = new List<string>();
			vTags.Add(TSingleton<IDServiceGameCenter>.singleton.PlayerId + NEWS_TAG);
			HerokuStatistics.PullServerCache(vTags, EvNewsRetrieved);
		}
	}

	//--------------------------------------------------
	private static bool IsOnline
	{
		get { return NetConfig.News && TSingleton<IDServiceGameCenter>.IsSingletonCreated && TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn; }
	}

	// Newest news first
	private void EvNewsRetrieved(List<string> vItems)
	{
		if (this == null || vItems == null)
			return;

		string strPlayerId = TSingleton<IDServiceGameCenter>.IsSingletonCreated ? TSingleton<IDServiceGameCenter>.singleton.PlayerId : string.Empty;
		m_vNews.Clear();
		for (int i = vItems.Count - 1; i >= 0 && m_vNews.Count < MAX_NUM_NEWS; --i)
		{
			cNewsData coNews = null;
			try
			{
				coNews = Json.decode<cNewsData>(vItems[i]);
			}
			catch (Exception)
			{
			}

			if (coNews != null && !string.IsNullOrEmpty(coNews.uid) && coNews.uid != strPlayerId)
				m_vNews.Enqueue(coNews);
		}
	}

	// Tells the friends which stage the player completed, on which difficulty, with what score
	private void EvGameCompleted()
	{
		if (!IsOnline)
			return;

		Dictionary<string, IDServiceFriendData> vFriends = TSingleton<IDServiceGameCenter>.singleton.GetAppFriends();
		if (vFriends == null || vFriends.Count == 0)
			return;

		Hashtable htNews = new Hashtable();
		htNews.Add("uid", TSingleton<IDServiceGameCenter>.singleton.PlayerId);
		htNews.Add("typ", NEWS_STAGE_COMPLETED);
		htNews.Add("s", GameSettings.SelectedStage);
		htNews.Add("d", (int)GameSettings.SelectedDifficulty);
		htNews.Add("n", Stage.singleton != null ? Stage.singleton.Points : 0);

		List<string> vTags = new List<string>();
		foreach (string strFriendId in vFriends.Keys)
			vTags.Add(strFriendId + NEWS_TAG);

		List<string> vValues = new List<string>();
		vValues.Add(Json.encode(htNews));

		HerokuStatistics.PushServerCache(vTags, vValues, (int)TimeSpan.FromDays(NEWS_EXPIRE_DAYS).TotalSeconds, null);
	}
}
