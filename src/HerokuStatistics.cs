/*
 * Exchanges gameplay statistics, counters, cloud files, cache entries and account-linking data
 * with a game server through NetTransporter, as one persistent singleton component. After a Game
 * Center login it requests the stats of app friends and stores them per user in FriendStatistic
 * objects. It also updates per-friend star and harvest values in PlayerPrefs.
 * PrepareNextStatistics later picks a random friend and a stat both players share to fill the
 * Alias/Value/Avatar/Title fields, then pulls the next news item; isReady reports whether either
 * step produced something. The static methods each wrap one server endpoint and report through
 * callbacks that run when the request completes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Prime31;

public class HerokuStatistics : MonoBehaviour {
	/// <summary>
	/// Category of the stat picked by GetRandomFriendText, assigned per stat key in its switch.
	/// </summary>
	public enum eStatsType
	{
		kills = 0,
		deaths = 1,
		humans = 2,
		stars = 3
	}
	
	/// <summary>
	/// Per-user map of stat keys to integer values parsed from the server's stats reply.
	/// </summary>
	public class FriendStatistic
	{
		string id = null;
		public Dictionary<string, int> server_stats = new Dictionary<string, int>();
		
		public FriendStatistic() {}
		public FriendStatistic( string user_id )
		{
			this.id = user_id;
		}
		
		/// <summary>
		/// Returns a new list, so callers can remove keys from it without touching server_stats.
		/// </summary>
		public List<string> GetAvailableStats()
		{	if (server_stats != null)
				return new List<string>(server_stats.Keys);
			return null;
		}
		
		public void SetStat(string key, int value)
		{
			// The indexer adds a missing key or replaces an existing value.
			server_stats[key] = value;
		}
		
		/// <summary>
		/// A missing key yields 0, so an absent stat reads the same as a stored zero.
		/// </summary>
		public int GetStat(string key)
		{
			if ((server_stats != null) && server_stats.ContainsKey(key))
			{	int v = server_stats[key];
				return v;
			}
			return 0;
		}
	}
	
	/// <summary>
	/// Keyed by user id and filled by EvGetStatsComplete; PrepareRandomFriend moves the player's
	/// own entry out of it into player_stats.
	/// </summary>
	Dictionary<string,FriendStatistic> friends_stats = new Dictionary<string, FriendStatistic>();
	/// <summary>
	/// App friends from Game Center keyed by id; a stats entry can become stats_friend only if its
	/// id is also present here.
	/// </summary>
	Dictionary<string, IDServiceFriendData> neighbour_friends = new Dictionary<string, IDServiceFriendData>();
	List<string> friends = new List<string>();
	
	bool one_time_guard = false;
	int requests = 0;
	FriendStatistic player_stats;
	
	/// <summary>
	/// Results of PrepareNextStatistics read by isReady; DownloadFriendsStats resets both to null
	/// before each download.
	/// </summary>
	static public IDServiceFriendData stats_friend = null;
	static public cNewsData news = null;
	
	/// <summary>
	/// The left side shows the local player and the right side the chosen friend, but PrepareNews
	/// later overwrites AliasL and AvatarL with the news author.
	/// </summary>
	public string AliasL;
	public string AliasR;
	public float ValueL;
	public float ValueR;
	public string Title;
	
	static public int AvatarL;
	static public int AvatarR;
	
	public bool statsReady = false;
	[HideInInspector]
	public eStatsType type = eStatsType.kills;

//public methods
	static HerokuStatistics _singleton = null;
	
	/// <summary>
	/// On first access with no instance, creates a new GameObject and adds the component; that
	/// component's Awake then assigns the singleton to itself.
	/// </summary>
	public static HerokuStatistics singleton{
		get {
            if (_singleton == null) {
                GameObject go = new GameObject("#Heroku Statistics");
                _singleton = go.AddComponent<HerokuStatistics>();
                return _singleton;
            } else
                return _singleton;
		}
		set {
			_singleton = value;
		}
	}
	
    /// <summary>
    /// A later instance replaces the stored reference; DontDestroyOnLoad keeps the object across
    /// scene loads.
    /// </summary>
    void Awake() {
        singleton = this;
        DontDestroyOnLoad(gameObject);
    }
	
	void Start () {
	}
	
	/// <summary>
	/// Subscribing in OnEnable and unsubscribing in OnDisable keeps login events away from a
	/// disabled component.
	/// </summary>
	void OnEnable() {
		IDServiceGameCenter.EventLogInSuccess += onGCLogin;
	}
	
	void OnDisable() {
		IDServiceGameCenter.EventLogInSuccess -= onGCLogin;
	}
	
    /// <summary>
    /// pauseStatus is false when the app resumes, so counters are refreshed on every return from
    /// the background.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
       if( !pauseStatus )
		   CountersGet();
    }
	
	void onGCLogin()
	{
		// Invoke by name runs the download 0.1 s later, outside the login event handler.
		Invoke("DownloadFriendsStats", 0.1f);
	}
	
	//async call!
	void DownloadFriendsStats()
	{
		// Results are cleared before the login check, so a call made while logged out leaves no
		// stale data behind.
		friends_stats.Clear();
		stats_friend = null;
		news = null;
		if (!TSingleton<IDServiceGameCenter>.IsSingletonCreated || !TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn)
			return;
		neighbour_friends = TSingleton<IDServiceGameCenter>.singleton.GetAppFriends();
		if (neighbour_friends.Count > 0)
		{
			List<string> neighbour_friends_Ids = new List<string>(neighbour_friends.Keys);

			// The request goes out only when statistics networking is enabled; its reply arrives
			// later in EvGetStatsComplete.
			if (NetConfig.Statistics)
				NetTransporter.SendData("get_stats", Json.encode(neighbour_friends_Ids.ToArray()), EvGetStatsComplete);
		}
	}
	
	/// <summary>
	/// Expects a JSON array of objects with "user" and "value" fields, where "value" is itself a
	/// JSON string mapping stat names to numbers. A failed request or undecodable data leaves
	/// friends_stats as it was.
	/// </summary>
	void EvGetStatsComplete( bool ok, string data )
	{
		if( !ok )
			return;
		
		string userId = null;
		List<object> root = null;
		try
		{
			root = Json.decode(data) as List<object>;
		}
		catch( Exception ex )
		{
			return;
		}
		
		FriendStatistic friend_stat = null;
		
		foreach( JsonObject obj in root )
		{
			// Repeated entries for the same user merge into one FriendStatistic.
			userId = ((Dictionary<string, object>)obj)["user"].ToString();
			if( friends_stats.ContainsKey( userId ) )
				friend_stat = friends_stats[userId];
			else
			{
				friend_stat = new FriendStatistic(userId);
				friends_stats.Add(userId, friend_stat);
			}
			
			// "value" is decoded a second time because it holds nested JSON text.
			Dictionary<string,object> fvAr = Json.decode(((Dictionary<string, object>)obj)["value"].ToString()) as Dictionary<string,object>;

			foreach( KeyValuePair<string,object> item in fvAr )
			{
				string key = item.Key;

				int value = 0;
				// Values that do not parse as integers are skipped, so any earlier value for that
				// key stays.
				bool parsed = Int32.TryParse( item.Value.ToString(), out value );

				if( parsed )
					friend_stat.server_stats[key] = value;
			}
			
			// if PlayerPrefs has no saved data for this friend, it will keep the inital stars collected by this friend
			// otherwise, it will increase slightly the amount of harvested resources, based on the stars variation
			if( friend_stat != null )
			{
				// Stores the star count last seen for each friend under a key built from the user
				// id.
				string stars_key = "SaveStarsCollected_"+userId;
				int server_stars = friend_stat.GetStat("SC");
				
				if( !PlayerPrefsWrapper.HasKey(stars_key) )
				{
					// if we have no starts saved in PlayerPrefs, keep the server_stars
					PlayerPrefsWrapper.SetInt(stars_key, server_stars);
				}
				else
				{
					int old_server_stars = PlayerPrefsWrapper.GetInt(stars_key, 0);
					//update currenc server score
					PlayerPrefsWrapper.SetInt(stars_key,server_stars);
					// increase harvest for this user
					int star_delta = Mathf.Clamp(server_stars - old_server_stars, 0, 10000);
					star_delta = Mathf.RoundToInt((float)star_delta * 0.01f);		// 1% of the increased stars
					PlayerPrefsWrapper.SetInt("harvest_"+userId, Mathf.Clamp(PlayerPrefsWrapper.GetInt("harvest_"+userId, 0) + star_delta, 0, 100));
				}
			}
		}
	}
	
	/// <summary>
	/// Returns 0 for an unknown friend as well as for an unknown stat.
	/// </summary>
	public int GetFriendStat( string friend_id, string stat_id )
	{
		FriendStatistic friend_stat = null;
		if( friends_stats.ContainsKey( friend_id ) )
			friend_stat = friends_stats[friend_id];
		if( friend_stat == null )
			return 0;
		return friend_stat.GetStat( stat_id );
	}

	/// <summary>
	/// True if either the friend comparison or the news step left a result.
	/// </summary>
	public bool isReady()
	{
		return ((stats_friend !=null) || (news != null));
	}
	
	//sync call
	public void PrepareNextStatistics()
	{
		PrepareRandomFriend();
		PrepareNews();
	}
	
	/// <summary>
	/// The first successful call moves the player's own entry into player_stats, so the player
	/// can't be picked as a friend; later calls reuse it. Without a player entry it returns false.
	/// If the random id is not among neighbour_friends, it returns false with no retry.
	/// </summary>
	bool PrepareRandomFriend()
	{
		stats_friend = null;
		if( friends_stats.Count > 0 )
		{
			//prepare player stat
			if ( (TSingleton<IDGameCenterWrapper>.singleton != null) && 
				(!String.IsNullOrEmpty(TSingleton<IDServiceGameCenter>.singleton.PlayerId)) 
				&& friends_stats.ContainsKey(TSingleton<IDServiceGameCenter>.singleton.PlayerId) )
			{
				player_stats = friends_stats[TSingleton<IDServiceGameCenter>.singleton.PlayerId];
				friends_stats.Remove(TSingleton<IDServiceGameCenter>.singleton.PlayerId);
			}

			if( player_stats == null )
				return false;
			
			List<string> f_list = new List<string>(friends_stats.Keys);
			if( f_list.Count > 0 ) 
			{
				// The integer overload of Random.Range excludes the maximum, so index stays within
				// the list.
				int index = UnityEngine.Random.Range(0, f_list.Count);
				if (neighbour_friends.ContainsKey(f_list[index]))
				{
					stats_friend = neighbour_friends[f_list[index]];
					// This may set stats_friend back to null when no stat is shared, while true is
					// still returned.
					GetRandomFriendText();
					return true;
				}
			}
		}
		return false;
	}
	bool PrepareNews()
	{
		// If the news author is not an app friend, news stays set and isReady stays true even
		// though false is returned.
		news = null;
		if( (GameNews.singleton == null) )
			return false;

		news = GameNews.singleton.getNextNews();
		if (news == null) return false;

		IDServiceFriendData friend = TSingleton<IDServiceGameCenter>.singleton.GetAppFriend(news.uid);
		if (friend == null)
			return false;

		// Overwrites the left side set by GetRandomFriendText with the news author's avatar and
		// alias.
		AvatarL = friend.AvatarId;
		AliasL = friend.Alias; 
		return true;
	}

// private methods
	void GetRandomFriendText()
	{
		// Picks one stat key present for both the player and stats_friend, then fills
		// ValueL/ValueR, aliases, avatars, Title and type for display.
		FriendStatistic stat_player = player_stats;
		FriendStatistic stat_friend = null;
		if( friends_stats.ContainsKey(stats_friend.Id) )
			stat_friend = friends_stats[stats_friend.Id];
		
		if ((stat_friend != null) && (stat_player != null) )
		{
			List<string> player_stat_list = stat_player.GetAvailableStats();
			List<string> friend_stat_list = stat_friend.GetAvailableStats();
			
			List<string> common_stats = new List<string>();
			
			// "GT" is never offered for comparison.
			if (player_stat_list.Contains("GT"))
			{
				player_stat_list.Remove("GT");
			}
			
			for (int i = 0, count = player_stat_list.Count; i != count; i++)
			{
				if (friend_stat_list.Contains(player_stat_list[i]))
					common_stats.Add(player_stat_list[i]);
			}
			
			int current_stage_idx = GameSettings.SelectedStage;
			// Keeps only the per-stage key of the selected stage; with stage 3, PL_S3 stays and
			// PL_S0..PL_S9 otherwise go.
			for (int i = 0; i != 10; i++)
			{
				string key = "PL_S"+i.ToString();
				if( i != current_stage_idx && common_stats.Contains(key) )
					common_stats.Remove(key);
			}
			
			// Clearing stats_friend keeps isReady from reporting a comparison that has nothing to
			// show.
			if( common_stats.Count == 0 )
			{	// no stats to show
				stats_friend = null;
				stat_friend = null;
				return;
			}
			
			string random_stat = common_stats[UnityEngine.Random.Range(0, common_stats.Count)];
			
			int value_r = stat_friend.GetStat(random_stat);
			int value_l = stat_player.GetStat(random_stat);
			
			ValueL = value_l;
			ValueR = value_r;

			AliasL = TSingleton<IDServiceGameCenter>.singleton.PlayerAlias;
			AliasR = stats_friend.Alias;
			AvatarL = TSingleton<IDServiceGameCenter>.singleton.PlayerAvatarId;
			AvatarR = stats_friend.AvatarId;
			
			float delta_l = 1.0f;
			float delta_r = 1.0f;
			// Title and type change only when the friend's value is positive; otherwise the
			// previous Title and type remain.
			if (value_r > 0)
			{
				switch(random_stat)
				{
					// "Stars Collected"
					case "SC":
						Title = TSingleton<LocalizationManager>.singleton.GetText("ID_STATS_STARS_COLLECTED");
						
						type = eStatsType.stars;
						break;
					// "Hunans Rescued"
					case "HR":
						Title = TSingleton<LocalizationManager>.singleton.GetText("ID_STATS_HUMAN_RESCUED");
						
						type = eStatsType.humans;
						break;
					// "Units Destroyed"
					case "UD":
						Title = TSingleton<LocalizationManager>.singleton.GetText("ID_STATS_UNITS_DESTROYED");
						
						type = eStatsType.kills;
						break;
					// "Deaths On Level"
					case "PL_S1":
					case "PL_S2":
					case "PL_S3":
					case "PL_S4":
					case "PL_S5":
					case "PL_S6":
					case "PL_S7":
					case "PL_S8":
						// For example, "PL_S4" yields "4", which is inserted into the localized
						// format string.
						string stage_num = random_stat.Replace("PL_S", String.Empty);
						string format = TSingleton<LocalizationManager>.singleton.GetText("ID_STATS_DEATHS_STAGE");
						
						if (!String.IsNullOrEmpty(format))
							Title = String.Format(format, stage_num);
						else
							Title = String.Empty;
						type = eStatsType.deaths;
						break;
					// "Deaths"
					default:
						Title = TSingleton<LocalizationManager>.singleton.GetText("ID_STATS_DEATHS_STAGE2");
						type = eStatsType.deaths;
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns 0 for text that is not an integer; a null argument throws on ToString.
	/// </summary>
	static int Object2Int( object o )
	{
		int v = 0;
		bool parsed = Int32.TryParse( o.ToString(), out v );
		if( parsed )
			return v;
		return 0;
	}
	
	/// <summary>
	/// Sends the given string unchanged under "stats" with the player id, with no callback; nothing
	/// is sent unless IDSocial exists and reports a login.
	/// </summary>
	public void SendStats(string data)
	{	if ((IDSocial.singleton != null) && IDSocial.singleton.isLoggedIn())
		{
			Hashtable table = new Hashtable();
			table.Add("uid", TSingleton<IDServiceGameCenter>.singleton.PlayerId);
			table.Add("stats", data);
			
			if (NetConfig.Statistics)
			NetTransporter.SendData("send_stats", Json.encode(table), null);
		}
	}
	
	/// <summary>
	/// Calls to Log are dropped unless the DEBUG_HEROKU_STATISTICS symbol is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_HEROKU_STATISTICS")]
	static public void Log(string strLog) { Debug.Log("HerokuStatistics -> "+strLog); }

	#region Counters
	
	/// <summary>
	/// Increments a named server counter with no reply handling; it is skipped when counters are
	/// disabled.
	/// </summary>
	public static void CounterInc( string name )
	{
		if( !NetConfig.Counters )
			return;
		
		Hashtable table = new Hashtable();
		table.Add( "id", name );
		NetTransporter.SendData("counter_inc", Json.encode( table ), null );
	}
	public static void CounterDec( string name )
	{
		if( !NetConfig.Counters )
			return;
		
		Hashtable table = new Hashtable();
		table.Add( "id", name );
		NetTransporter.SendData("counter_dec", Json.encode( table ), null );
	}
	
	/// <summary>
	/// Requests a single counter; the reply goes through the same handler as the full list.
	/// </summary>
	public void CounterGet( string name )
	{
		if( !NetConfig.Counters )
			return;
		
		Hashtable table = new Hashtable();
		table.Add( "id", name );
		
		NetTransporter.SendData( "counter_get", Json.encode( table ), onCounterRecived );
	}
	
	public void CountersGet()
	{
		if( !NetConfig.Counters )
			return;
		
		// Sends an empty payload; onCounterRecived parses the reply as a list of counters.
		NetTransporter.SendData( "counters_get", string.Empty, onCounterRecived );
	}
	
	/// <summary>
	/// Expects a JSON array whose elements are JSON objects with "id" and "val" strings. Known poll
	/// ids are copied into PlayerPrefs and others are ignored. Any exception, such as a missing
	/// key, silently abandons the remaining entries.
	/// </summary>
	void onCounterRecived( bool ok, string data )
	{
		if( !ok )
			return;
		
		try
		{
			JsonArray json_data = Json.decode<JsonArray>( data );
			if( json_data != null )
			{
				for( int i = 0; i < json_data.Count; i ++ )
				{
					Dictionary<string,string> counter_data = null;
					counter_data = Json.decode<Dictionary<string,string>>( json_data[i].ToString() );
					if( counter_data != null )
					{
						// save the poll counter values, corresponding to each server id
						if( counter_data["id"] == "counter:poll_iap_yes" )
							PlayerPrefsWrapper.SetString( "poll_iap_yes", counter_data["val"] );
						if( counter_data["id"] == "counter:poll_iap_no" )
							PlayerPrefsWrapper.SetString( "poll_iap_no", counter_data["val"] );
						if( counter_data["id"] == "counter:poll_level6" )
							PlayerPrefsWrapper.SetString( "poll_level6", counter_data["val"] );
						if( counter_data["id"] == "counter:poll_level7" )
							PlayerPrefsWrapper.SetString( "poll_level7", counter_data["val"] );
						if( counter_data["id"] == "counter:poll_level8" )
							PlayerPrefsWrapper.SetString( "poll_level8", counter_data["val"] );
						if( counter_data["id"] == "counter:poll_level9" )
							PlayerPrefsWrapper.SetString( "poll_level9", counter_data["val"] );
						if( counter_data["id"] == "counter:poll_level10" )
							PlayerPrefsWrapper.SetString( "poll_level10", counter_data["val"] );
						if( counter_data["id"] == "counter:poll_level11" )
							PlayerPrefsWrapper.SetString( "poll_level11", counter_data["val"] );
						if( counter_data["id"] == "counter:poll_level12" )
							PlayerPrefsWrapper.SetString( "poll_level12", counter_data["val"] );
					}
				}
			}
		}
		catch( Exception ex )
		{
		}
	}
	#endregion
	
	#region IDService
	/// <summary>
	/// onDone receives the server's reply text on success, or an error message, as one string. The
	/// hash covers the file name concatenated with the content, the same value getCloudFile checks
	/// on download.
	/// </summary>
	public static void sendCloudFile(string file_name, string file, Action<string> onDone)
	{
		if (String.IsNullOrEmpty(file_name)) {
			if (onDone != null) onDone("Empty File Name");
			return;
		}
		if (String.IsNullOrEmpty(file)) {
			if (onDone != null) onDone("Empty Data");
			return;
		}
		try {
			Hashtable data_table = new Hashtable();
			string data_whole = file_name+file;
			data_table.Add("crc", SHA1.Hash(data_whole));
			data_table.Add("filename", file_name);
			data_table.Add("filedata", file);
			// The callback runs later, when the request finishes; only errors raised while
			// building the request reach the catch block.
			NetTransporter.SendData("send_cloud_file", Json.encode(data_table), (bool result, string data)=>{
				if (onDone != null) {
					if (result) {
						onDone(data);
					} else {
						onDone("client communication error");
					}
				}
			});
		} catch (Exception ex) {
			if (onDone != null) onDone("Exception: "+ex.Message);
			Debug.LogException(ex);
		}
	}
	/// <summary>
	/// A reply of exactly "file not found" is reported as failure. Otherwise the reply must be a
	/// JSON object with "file" and "crc", and the file is accepted only if the hash of file name
	/// plus content matches "crc".
	/// </summary>
	public static void getCloudFile(string file_name, Action<bool, string> onDone) {
		if (String.IsNullOrEmpty(file_name)) {
			if (onDone != null) onDone(false, "Empty File Name");
			return;
		}
		Hashtable data_table = new Hashtable();
		data_table.Add("filename", file_name);
		NetTransporter.SendData("get_cloud_file", Json.encode(data_table), (bool result, string data)=>{
			if (onDone != null) {
				if (result) {
					//responce <- [file:data, crc:hash]
					if (data == "file not found") {
						onDone(false, data);
					} else {
						Dictionary<string,object> table = null;
						try {
							table = Json.decode(data) as Dictionary<string, object>;
						} catch (Exception ex) {
							onDone(false, "Exception "+ex.ToString());
							return;
						}
						if (table == null) {
							onDone(false, "Read error");
							return;
						}
						string file = table["file"].ToString();
						string crc = table["crc"].ToString();
						string data_whole = file_name+file;
						if (crc != SHA1.Hash(data_whole))
							onDone(false, "Bad CRC");
						else
							onDone(true, file);
					}
				} else
					onDone(false, "client communication error");
			}
		});
	}
	/// <summary>
	/// Uses the reloaded endpoint; if the reply does not parse, onDone gets false with
	/// default(DateTime).
	/// </summary>
	public static void getServerNow(Action<bool, DateTime> onDone) {
		Hashtable data_table = new Hashtable();
		NetTransporter.SendData("get_nowUTC", Json.encode(data_table), (bool result, string data)=>{
			if (onDone != null) {
				DateTime _date;
				if (DateTime.TryParse(data, out _date))
					onDone(true, _date);
				else 
					onDone(false, _date);
			}
		}, true);
	}
	//масовое добавление записей в кэш, с общим временем жизни
	//время жизни указывается в секундах!
	public static void PushServerCache(List<string> fields, List<string> values, int expire, Action onDone) {
		// fields and values are each JSON-encoded and then nested inside the outer JSON; onDone
		// runs whether or not the request succeeded.
		Hashtable data_table = new Hashtable();
		data_table.Add("fields", Json.encode(fields));
		data_table.Add("values", Json.encode(values));
		data_table.Add("expire", expire);
		NetTransporter.SendData("push_to_cache", Json.encode(data_table), (bool result, string data)=>{
			if (onDone != null) {
				onDone();
			}
		});
	}
	//возвращает массив значений, если запись была найдена в кэше. значение null, если записи не было в кэше.
	public static void PullServerCache(List<string> cache_id, Action<List<string>> onDone) {
		Hashtable data_table = new Hashtable();
		data_table.Add("cache_ids", Json.encode(cache_id));
		// A failed request, the reply "empty", or a decode error all give onDone a null list.
		NetTransporter.SendData("pull_from_cache", Json.encode(data_table), (bool result, string data)=>{
			List<string> items = null;
			if (result && data != "empty") {
				try {
					items = Json.decode<List<string>>(data);
				} catch (Exception ex) {
					Debug.Log(ex.ToString());
				}
			}
			if (onDone != null) {
				if (items == null)
					Debug.Log("PullServerCache result is null");
				onDone(items);
			}
		});
	}


	//добавление записей в ХЭШ-таблицу
	public static void SetServerHashtable(string key, Hashtable fields, Action<bool, string> onDone = null) {
		// The fields table is JSON-encoded and nested under "array"; onDone gets the raw result
		// and reply.
		Hashtable data_table = new Hashtable();
		data_table.Add("key", key);
		data_table.Add("array", Json.encode(fields));
		NetTransporter.SendData("hashtable_mset", Json.encode(data_table), (bool result, string data)=>{
			if (onDone != null) {
				onDone(result, data);
			}
		}, true);
	}
	//извлечение записей из ХЭШ-таблицы
	public static void GetServerHashtable(string key, List<string> fields, Action<bool, Hashtable> onDone) {
		// Null or empty fields fail at once with false, without any request.
		if (fields == null) { onDone(false, null); return; }
		if (fields.Count == 0) { onDone(false, null); return; }
		Hashtable data_table = new Hashtable();
		data_table.Add("key", key);
		data_table.Add("array", Json.encode(fields));
		NetTransporter.SendData("hashtable_mget", Json.encode(data_table), (bool result, string data)=>{
			if (!result) {
				if (onDone != null) {
					onDone(result, null);
				}
				return;
			}
			Hashtable ht = new Hashtable();
			List<string> response = null;
			try {
				response = Json.decode<List<string>>(data);
			} catch (Exception ex) {
				Debug.Log(ex.ToString());
			}
			// Values are matched to fields by position, so ["a","b"] with reply ["1","2"] gives
			// {a:"1", b:"2"}. A count mismatch leaves the table empty while result is still true.
			if ((response != null) && (fields.Count == response.Count)) {
				for (int i = 0; i != fields.Count; i++) {
					ht.Add(fields[i], response[i]);
				}
			}
			if (onDone != null) {
				if (ht == null)
					Debug.Log("GetServerHashtable result is null");
				onDone(result, ht);
			}
		}, true);
	}

	public static void CheckServerIDID(List<string> service_id, Action<bool, Hashtable> onDone) {
		// Looks the given service ids up in the "idcenter:auths" hashtable.
		GetServerHashtable("idcenter:auths", service_id, (result, data)=>{
			if (onDone == null) return;
			onDone(result, data);
		});
	}

	public static void CreateServerIDID(string key, string user_data, Action<bool, string> onDone) {
		Hashtable table = new Hashtable();
		table.Add("user_guid", key);
		table.Add("user_data", user_data);
		NetTransporter.SendData("create_idid", Json.encode(table), (result, data)=>{
			if (onDone != null)
				onDone(result, data);
		}, true);
	}

	public static void GetServerUserData(List<string> idid, Action<bool, Hashtable> onDone) {
		// Looks the given ids up in the "idcenter:idid2userdata" hashtable.
		GetServerHashtable("idcenter:idid2userdata", idid, (result, data)=>{
			if (onDone != null)
				onDone(result, data);
		});
	}
	
	/// <summary>
	/// Sends the id, new alias and new avatar as one JSON object; onDone gets the raw result and
	/// reply.
	/// </summary>
	public static void IDID_EditUserdata(string idid, string new_alias, string new_avatar, Action<bool, string> onDone) {
		Hashtable json = new Hashtable();
		json.Add("id", idid);
		json.Add("alias", new_alias);
		json.Add("avatar", new_avatar);
		NetTransporter.SendData("idid_edituserdata", Json.encode(json), (result, data)=>{
			if (onDone != null)
				onDone(result, data);
		}, true);
	}
	/// <summary>
	/// Sends the Facebook id with the idid data to the reloaded endpoint; the callback is optional.
	/// </summary>
	public static void IDID_RegisterFB(string fb_id, string idid_data, Action<bool, string> onDone = null) {
		Hashtable json = new Hashtable();
		json.Add("user_fb", fb_id);
		json.Add("user_idid", idid_data);
		NetTransporter.SendData("registerfb_idid", Json.encode(json), (result, data)=>{
			if (onDone != null)
				onDone(result, data);
		}, true);
	}
	/// <summary>
	/// A decode failure is printed, and onDone then gets the request result with a null dictionary.
	/// </summary>
	public static void IDID_FB2Userdata(List<string> service_id, Action<bool, Dictionary<string, object>> onDone) {
		NetTransporter.SendData("idid_fb2userdata", Json.encode(service_id), (result, data)=>{
			Dictionary<string, object> json = null;
			try {
				json = Json.decode<Dictionary<string, object>>(data);
			} catch (Exception ex) { MonoBehaviour.print (ex); }
			if (onDone != null)
				onDone(result, json);
		}, true);
	}
	public static void IDID_Platform2Userdata(List<string> service_id, Action<bool, List<string>> onDone) {
		NetTransporter.SendData("idid_platform2userdata", Json.encode(service_id), (result, data)=>{
			List<string> json = null;
			try {
				json = Json.decode<List<string>>(data);
			} catch (Exception ex) { MonoBehaviour.print (ex); }
			if (onDone != null)
				onDone(result, json);
		}, true);
	}
	
	/// <summary>
	/// Reports true only when the request succeeded and the reply is exactly "ok".
	/// </summary>
	public static void IDID_EmergencyScoreSubmit(List<string> service_id, List<int> scores, Action<bool> onDone) {
		Hashtable data_table = new Hashtable();
		data_table.Add("ids", Json.encode(service_id));
		data_table.Add("scores", Json.encode(scores));
		NetTransporter.SendData("idid_emergency_score_submit", Json.encode(data_table), (result, data)=>{
			if (result) {
				if (!String.IsNullOrEmpty(data) && data == "ok")
				{	if (onDone != null) onDone(true); }
				else
				{	if (onDone != null) onDone(false); }
			} else {
				if (onDone != null) onDone(false);
			}
		}, true);
	}
	
	/// <summary>
	/// The idid is sent as raw text, not JSON-encoded; a "not found" reply becomes null data.
	/// </summary>
	public static void FindServerIDID(string idid, Action<bool, string> onDone) {
		Hashtable data_table = new Hashtable();
		NetTransporter.SendData("find_user_by_idid", idid, (result, data)=>{
			if (onDone != null) {
				if (data != null && data == "not found") {
					data = null;
				}
				onDone(result, data);
			}
		}, true);
	}
	#endregion
}
