// Stand-in for the game's own server: the data it stores (in memory) and the reply to each destination.
// Each method takes the request's "data" field and returns the reply text, in the shape the game's
// parsing code reads (see the note on the server for the callers).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace GameServer
{
	public class Store
	{
		// The global high score board (IDServiceGameCenter.LID_GLOBAL_HS), where emergency scores go.
		public const string GlobalBoard = "GlobalHS_SF";

		// Hashtables the IDID calls keep their accounts in; hashtable_mget reads them like any other.
		public const string AuthsTable = "idcenter:auths";					// platform id -> idid
		public const string UserDataTable = "idcenter:idid2userdata";		// idid -> packed user data {"id","al","av"}
		public const string FacebookTable = "idcenter:fb2idid";			// facebook id -> idid

		// Number of entries in a regional or global list, and of neighbours on each side in local_surrounding.
		public int TopCount = 50;
		public int SurroundingCount = 5;

		// Settings: the features get_config_android turns on, the country of getcountry, the version data.
		public List<string> Features = new List<string>() { "global", "wrecks", "news", "stats", "scores", "counters", "tournaments", "leaderboards" };
		public string Country = "US";
		public string VersionGame = "0";
		public string VersionNews = "0";
		public string NewsData = "No news.";
		// The current tournament (get_tournament): its leaderboard, level and times in seconds from now
		// (start, end, next); no leaderboard means none.
		public string TournamentBoard = "";
		public int TournamentLevel = 1;
		public int TournamentStart = -60;
		public int TournamentEnd = 3600;
		public int TournamentNext = 7200;

		private readonly object m_Lock = new object();
		private readonly Dictionary<string, string> m_vFiles = new Dictionary<string, string>();
		private readonly Dictionary<string, Dictionary<string, int>> m_vBoards = new Dictionary<string, Dictionary<string, int>>();
		private readonly Dictionary<string, Dictionary<string, int>> m_vStats = new Dictionary<string, Dictionary<string, int>>();
		private readonly List<string> m_vStatsUsers = new List<string>();
		private readonly Dictionary<string, int> m_vCounters = new Dictionary<string, int>();
		private readonly List<string> m_vCounterNames = new List<string>();
		private readonly Dictionary<string, List<string>> m_vCache = new Dictionary<string, List<string>>();
		private readonly Dictionary<string, DateTime> m_vCacheExpiry = new Dictionary<string, DateTime>();
		private readonly Dictionary<string, Dictionary<string, string>> m_vHashtables = new Dictionary<string, Dictionary<string, string>>();
		private readonly Dictionary<string, string[]> m_vCloudFiles = new Dictionary<string, string[]>();
		private readonly Dictionary<string, string> m_vRefunds = new Dictionary<string, string>();
		private int m_nNextIdid = 1;

		public Store()
		{
			m_vFiles[Server.ConfigFilePath] =
				"{\"_AndroidGiftsEnabled\":false,\"_TimeToGetGift\":1,\"_AndroidAskForReviewEnabled\":false," +
				"\"_NumUpgradesForSpecialOffer\":[],\"_NumStarsMultiplierSpecialOffer\":[]}";
			m_vFiles[Server.AdsConfigFilePath] =
				"{\"Locations\":[" +
				AdsLocation("StageSelector", false, 100, 1, "{\"Name\":\"AdMob\",\"Id\":\"\",\"Prio\":1},{\"Name\":\"Chartboost\",\"Id\":\"\",\"Prio\":1}") + "," +
				AdsLocation("UpgradeShop", false, 100, 1, "{\"Name\":\"AdMob\",\"Id\":\"\",\"Prio\":1},{\"Name\":\"Chartboost\",\"Id\":\"\",\"Prio\":1}") + "," +
				AdsLocation("AdsForPrize", true, 10, 24, "{\"Name\":\"UnityAds\",\"Id\":\"\",\"Prio\":1}") + "," +
				AdsLocation("AdsForShip", true, 10, 24, "{\"Name\":\"UnityAds\",\"Id\":\"\",\"Prio\":1}") +
				"],\"AdsVersion\":3}";
		}

		private static string AdsLocation(string strName, bool bManual, int nLimit, int nHours, string strAdapters)
		{
			return "{\"Name\":\"" + strName + "\",\"RefreshTime\":0,\"Banner\":false,\"ManualInit\":" + (bManual ? "true" : "false") +
				",\"RandomAdapter\":false,\"AdsLimit\":" + nLimit + ",\"HoursToRestoreAds\":" + nHours + ",\"Adapters\":[" + strAdapters + "]}";
		}

		#region files and settings
		// A file served by GET at a path (query ignored); null text removes it.
		public void SetFile(string strPath, string strText)
		{
			lock (m_Lock)
			{
				if (strText == null)
					m_vFiles.Remove(strPath);
				else
					m_vFiles[strPath] = strText;
			}
		}

		public string GetFile(string strPath)
		{
			lock (m_Lock)
			{
				string strText;
				return m_vFiles.TryGetValue(strPath, out strText) ? strText : null;
			}
		}

		// GET /getcountry -> {"country":"US"}
		public string GetCountry()
		{
			return "{\"country\":" + Json.Quote(Country) + "}";
		}

		// get_config_android: "" -> ["global","wrecks",...]
		public string GetConfig(string strData)
		{
			lock (m_Lock)
			{
				return Json.Array(Features, true);
			}
		}

		// get_version_data: {Type, Platform} -> {version_game, version_news, data_news}, all strings
		public string GetVersionData(string strData)
		{
			return "{\"version_game\":" + Json.Quote(VersionGame) + ",\"version_news\":" + Json.Quote(VersionNews) +
				",\"data_news\":" + Json.Quote(NewsData) + "}";
		}

		// get_nowUTC: {} -> "yyyy-MM-ddTHH:mm:ss" in UTC, without a zone mark (DateTime.TryParse keeps it as it is)
		public string GetNowUtc(string strData)
		{
			DateTime now = DateTime.UtcNow;
			return now.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
		}

		// get_tournament: {"Platform"} -> {"id","level","start","end","next","now"} (unix seconds), or "not found"
		public string GetTournament(string strData)
		{
			if (string.IsNullOrEmpty(TournamentBoard))
				return "not found";
			long lNow = ((DateTimeOffset)DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc)).ToUnixTimeSeconds();
			return "{\"id\":" + Json.Quote(TournamentBoard) + ",\"level\":" + TournamentLevel.ToString(CultureInfo.InvariantCulture)
				+ ",\"start\":" + (lNow + TournamentStart).ToString(CultureInfo.InvariantCulture)
				+ ",\"end\":" + (lNow + TournamentEnd).ToString(CultureInfo.InvariantCulture)
				+ ",\"next\":" + (lNow + TournamentNext).ToString(CultureInfo.InvariantCulture)
				+ ",\"now\":" + lNow.ToString(CultureInfo.InvariantCulture) + "}";
		}
		#endregion

		#region leaderboards
		// set_highscore: {score, uid, lid} -> "ok"; the board keeps the best score of each player
		public string SetHighscore(string strData)
		{
			JsonElement data;
			if (!Json.TryObject(strData, out data))
				return "error";
			string strUid = Json.Field(data, "uid");
			string strLid = Json.Field(data, "lid");
			int nScore;
			if (string.IsNullOrEmpty(strUid) || string.IsNullOrEmpty(strLid) || !int.TryParse(Json.Field(data, "score"), out nScore))
				return "error";
			lock (m_Lock)
			{
				PutScore(strLid, strUid, nScore);
			}
			return "ok";
		}

		// get_highscores, get_highscoresIDID: {uids:"[ids]", lid(, ver)} ->
		// [lid, [{id, alias, score, avatar}...]] for the ids with a score on the board, best first
		public string GetHighscores(string strData)
		{
			JsonElement data;
			if (!Json.TryObject(strData, out data))
				return "error";
			string strLid = Json.Field(data, "lid") ?? string.Empty;
			List<string> vUids = Json.List(data, "uids");
			lock (m_Lock)
			{
				List<string> vEntries = new List<string>();
				foreach (KeyValuePair<string, int> entry in Ranked(strLid, vUids))
				{
					string strAlias = string.Empty;
					string strAvatar = "0";
					Dictionary<string, string> vUser = UserData(entry.Key);
					if (vUser != null)
					{
						vUser.TryGetValue("al", out strAlias);
						vUser.TryGetValue("av", out strAvatar);
					}
					vEntries.Add("{\"id\":" + Json.Quote(entry.Key) + ",\"alias\":" + Json.Quote(strAlias ?? string.Empty) +
						",\"score\":" + entry.Value + ",\"avatar\":" + Json.Quote(strAvatar ?? "0") + "}");
				}
				return "[" + Json.Quote(strLid) + "," + Json.Array(vEntries, false) + "]";
			}
		}

		// get_highallscoresIDID: {uids:"[ids]", lid, reg, playerid} -> {idid, friends, regional, local_surrounding, global}.
		// Boards: "<lid>:GLOB" and "<lid>:<reg>", where the tournament reports go. The score lists are flat
		// [id, score, id, score...], best first; idid holds the packed user data of every id they name.
		public string GetAllScores(string strData)
		{
			JsonElement data;
			if (!Json.TryObject(strData, out data))
				return "error";
			string strLid = Json.Field(data, "lid") ?? string.Empty;
			string strRegion = Json.Field(data, "reg") ?? string.Empty;
			string strPlayer = Json.Field(data, "playerid");
			List<string> vUids = Json.List(data, "uids");
			if (!string.IsNullOrEmpty(strPlayer) && !vUids.Contains(strPlayer))
				vUids.Add(strPlayer);

			lock (m_Lock)
			{
				string strGlobal = strLid + ":GLOB";
				string strRegional = strLid + ":" + strRegion;
				List<KeyValuePair<string, int>> vFriends = Ranked(strGlobal, vUids);
				List<KeyValuePair<string, int>> vAllRegional = Ranked(strRegional, null);
				List<KeyValuePair<string, int>> vRegional = vAllRegional.GetRange(0, Math.Min(TopCount, vAllRegional.Count));
				List<KeyValuePair<string, int>> vAllGlobal = Ranked(strGlobal, null);
				List<KeyValuePair<string, int>> vGlobal = vAllGlobal.GetRange(0, Math.Min(TopCount, vAllGlobal.Count));
				List<KeyValuePair<string, int>> vAround = new List<KeyValuePair<string, int>>();
				int nAt = vAllRegional.FindIndex(e => e.Key == strPlayer);
				if (nAt >= 0)
				{
					int nFrom = Math.Max(0, nAt - SurroundingCount);
					int nTo = Math.Min(vAllRegional.Count, nAt + SurroundingCount + 1);
					vAround = vAllRegional.GetRange(nFrom, nTo - nFrom);
				}

				List<string> vIds = new List<string>();
				foreach (List<KeyValuePair<string, int>> vList in new List<KeyValuePair<string, int>>[] { vFriends, vRegional, vAround, vGlobal })
				{
					foreach (KeyValuePair<string, int> entry in vList)
					{
						if (!vIds.Contains(entry.Key))
							vIds.Add(entry.Key);
					}
				}
				List<string> vUsers = new List<string>();
				Dictionary<string, string> vUserTable = Table(UserDataTable);
				foreach (string strId in vIds)
				{
					string strPacked;
					if (vUserTable.TryGetValue(strId, out strPacked))
						vUsers.Add(strPacked);
				}

				return "{\"idid\":" + Json.Array(vUsers, true) + ",\"friends\":" + Pairs(vFriends) + ",\"regional\":" + Pairs(vRegional) +
					",\"local_surrounding\":" + Pairs(vAround) + ",\"global\":" + Pairs(vGlobal) + "}";
			}
		}

		// Score of a player on a board, or null (for tests).
		public int? GetScore(string strLid, string strUid)
		{
			lock (m_Lock)
			{
				Dictionary<string, int> vBoard;
				int nScore;
				if (m_vBoards.TryGetValue(strLid, out vBoard) && vBoard.TryGetValue(strUid, out nScore))
					return nScore;
				return null;
			}
		}

		private void PutScore(string strLid, string strUid, int nScore)
		{
			Dictionary<string, int> vBoard;
			if (!m_vBoards.TryGetValue(strLid, out vBoard))
			{
				vBoard = new Dictionary<string, int>();
				m_vBoards[strLid] = vBoard;
			}
			int nOld;
			if (!vBoard.TryGetValue(strUid, out nOld) || nScore > nOld)
				vBoard[strUid] = nScore;
		}

		// Entries of a board (only the given ids, or all), best first, ties by id.
		private List<KeyValuePair<string, int>> Ranked(string strLid, List<string> vOnly)
		{
			List<KeyValuePair<string, int>> vList = new List<KeyValuePair<string, int>>();
			Dictionary<string, int> vBoard;
			if (m_vBoards.TryGetValue(strLid, out vBoard))
			{
				foreach (KeyValuePair<string, int> entry in vBoard)
				{
					if (vOnly == null || vOnly.Contains(entry.Key))
						vList.Add(entry);
				}
			}
			vList.Sort((a, b) => a.Value != b.Value ? b.Value.CompareTo(a.Value) : string.CompareOrdinal(a.Key, b.Key));
			return vList;
		}

		private static string Pairs(List<KeyValuePair<string, int>> vList)
		{
			StringBuilder sb = new StringBuilder("[");
			foreach (KeyValuePair<string, int> entry in vList)
			{
				if (sb.Length > 1)
					sb.Append(',');
				sb.Append(Json.Quote(entry.Key)).Append(',').Append(entry.Value);
			}
			return sb.Append(']').ToString();
		}
		#endregion

		#region statistics and counters
		// send_stats: {uid, stats:"{\"SC\":\"12\",...}"} -> "ok"; each number is added to the player's totals
		public string SendStats(string strData)
		{
			JsonElement data;
			if (!Json.TryObject(strData, out data))
				return "error";
			string strUid = Json.Field(data, "uid");
			Dictionary<string, string> vStats = Json.Map(data, "stats");
			if (string.IsNullOrEmpty(strUid))
				return "error";
			lock (m_Lock)
			{
				Dictionary<string, int> vTotals;
				if (!m_vStats.TryGetValue(strUid, out vTotals))
				{
					vTotals = new Dictionary<string, int>();
					m_vStats[strUid] = vTotals;
					m_vStatsUsers.Add(strUid);
				}
				foreach (KeyValuePair<string, string> stat in vStats)
				{
					int nValue;
					if (!int.TryParse(stat.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue))
						continue;
					int nOld;
					vTotals.TryGetValue(stat.Key, out nOld);
					vTotals[stat.Key] = nOld + nValue;
				}
			}
			return "ok";
		}

		// get_stats: ["id",...] -> [{"user":id, "value":"{\"SC\":\"12\",...}"}...] for the ids with statistics
		public string GetStats(string strData)
		{
			List<string> vIds = Json.ListOf(strData);
			lock (m_Lock)
			{
				List<string> vEntries = new List<string>();
				foreach (string strId in vIds)
				{
					Dictionary<string, int> vTotals;
					if (!m_vStats.TryGetValue(strId, out vTotals))
						continue;
					List<string> vPairs = new List<string>();
					foreach (KeyValuePair<string, int> stat in vTotals)
						vPairs.Add(Json.Quote(stat.Key) + ":" + Json.Quote(stat.Value.ToString(CultureInfo.InvariantCulture)));
					string strValue = "{" + string.Join(",", vPairs) + "}";
					vEntries.Add("{\"user\":" + Json.Quote(strId) + ",\"value\":" + Json.Quote(strValue) + "}");
				}
				return Json.Array(vEntries, false);
			}
		}

		// counter_inc / counter_dec: {id:"counter:name"} -> the new value as plain text
		public string CounterInc(string strData)
		{
			return CounterAdd(strData, 1);
		}

		public string CounterDec(string strData)
		{
			return CounterAdd(strData, -1);
		}

		private string CounterAdd(string strData, int nDelta)
		{
			JsonElement data;
			string strId;
			if (!Json.TryObject(strData, out data) || string.IsNullOrEmpty(strId = Json.Field(data, "id")))
				return "error";
			lock (m_Lock)
			{
				int nValue;
				if (!m_vCounters.TryGetValue(strId, out nValue))
					m_vCounterNames.Add(strId);
				m_vCounters[strId] = nValue + nDelta;
				return (nValue + nDelta).ToString(CultureInfo.InvariantCulture);
			}
		}

		// counter_get: {id} -> [{"id":id, "val":"n"}]
		public string CounterGet(string strData)
		{
			JsonElement data;
			string strId;
			if (!Json.TryObject(strData, out data) || string.IsNullOrEmpty(strId = Json.Field(data, "id")))
				return "error";
			lock (m_Lock)
			{
				return "[" + CounterEntry(strId) + "]";
			}
		}

		// counters_get: "" -> [{"id":id, "val":"n"}...] for every counter
		public string CountersGet(string strData)
		{
			lock (m_Lock)
			{
				List<string> vEntries = new List<string>();
				foreach (string strId in m_vCounterNames)
					vEntries.Add(CounterEntry(strId));
				return Json.Array(vEntries, false);
			}
		}

		private string CounterEntry(string strId)
		{
			int nValue;
			m_vCounters.TryGetValue(strId, out nValue);
			return "{\"id\":" + Json.Quote(strId) + ",\"val\":" + Json.Quote(nValue.ToString(CultureInfo.InvariantCulture)) + "}";
		}

		// Value of a counter (0 if never changed), for tests.
		public int GetCounter(string strId)
		{
			lock (m_Lock)
			{
				int nValue;
				m_vCounters.TryGetValue(strId, out nValue);
				return nValue;
			}
		}
		#endregion

		#region cloud files, cache, hashtables
		// send_cloud_file: {crc, filename, filedata} -> "ok"; the crc is kept as sent and handed back by get_cloud_file,
		// so the game's own check (its salted hash of filename + file) holds without the server computing it.
		public string SendCloudFile(string strData)
		{
			JsonElement data;
			if (!Json.TryObject(strData, out data))
				return "error";
			string strName = Json.Field(data, "filename");
			if (string.IsNullOrEmpty(strName))
				return "error";
			lock (m_Lock)
			{
				m_vCloudFiles[strName] = new string[] { Json.Field(data, "filedata") ?? string.Empty, Json.Field(data, "crc") ?? string.Empty };
			}
			return "ok";
		}

		// get_cloud_file: {filename} -> {"file":..., "crc":...} or the plain text "file not found"
		public string GetCloudFile(string strData)
		{
			JsonElement data;
			if (!Json.TryObject(strData, out data))
				return "error";
			lock (m_Lock)
			{
				string[] vFile;
				if (!m_vCloudFiles.TryGetValue(Json.Field(data, "filename") ?? string.Empty, out vFile))
					return "file not found";
				return "{\"file\":" + Json.Quote(vFile[0]) + ",\"crc\":" + Json.Quote(vFile[1]) + "}";
			}
		}

		// push_to_cache: {fields:"[ids]", values:"[texts]", expire:seconds} -> "ok"; every value is added to every
		// field's list (once), and the field lives expire seconds from now
		public string PushToCache(string strData)
		{
			JsonElement data;
			if (!Json.TryObject(strData, out data))
				return "error";
			List<string> vFields = Json.List(data, "fields");
			List<string> vValues = Json.List(data, "values");
			int nExpire;
			int.TryParse(Json.Field(data, "expire"), out nExpire);
			lock (m_Lock)
			{
				foreach (string strField in vFields)
				{
					List<string> vList = CacheList(strField);
					if (vList == null)
					{
						vList = new List<string>();
						m_vCache[strField] = vList;
					}
					foreach (string strValue in vValues)
					{
						if (!vList.Contains(strValue))
							vList.Add(strValue);
					}
					m_vCacheExpiry[strField] = nExpire > 0 ? Now().AddSeconds(nExpire) : DateTime.MaxValue;
				}
			}
			return "ok";
		}

		// pull_from_cache: {cache_ids:"[ids]"} -> ["value",...] (the values of all those fields), or "empty"
		public string PullFromCache(string strData)
		{
			JsonElement data;
			if (!Json.TryObject(strData, out data))
				return "error";
			List<string> vItems = new List<string>();
			lock (m_Lock)
			{
				foreach (string strField in Json.List(data, "cache_ids"))
				{
					List<string> vList = CacheList(strField);
					if (vList != null)
						vItems.AddRange(vList);
				}
			}
			return vItems.Count == 0 ? "empty" : Json.Array(vItems, true);
		}

		private List<string> CacheList(string strField)
		{
			List<string> vList;
			if (!m_vCache.TryGetValue(strField, out vList))
				return null;
			if (m_vCacheExpiry[strField] <= Now())
			{
				m_vCache.Remove(strField);
				m_vCacheExpiry.Remove(strField);
				return null;
			}
			return vList;
		}

		private DateTime Now()
		{
			return DateTime.UtcNow;
		}

		// hashtable_mset: {key, array:"{field:value...}"} -> "ok"
		public string HashtableMset(string strData)
		{
			JsonElement data;
			string strKey;
			if (!Json.TryObject(strData, out data) || string.IsNullOrEmpty(strKey = Json.Field(data, "key")))
				return "error";
			lock (m_Lock)
			{
				Dictionary<string, string> vTable = Table(strKey);
				foreach (KeyValuePair<string, string> field in Json.Map(data, "array"))
					vTable[field.Key] = field.Value;
			}
			return "ok";
		}

		// hashtable_mget: {key, array:"[fields]"} -> ["value" or null, ...], one per field in order
		public string HashtableMget(string strData)
		{
			JsonElement data;
			string strKey;
			if (!Json.TryObject(strData, out data) || string.IsNullOrEmpty(strKey = Json.Field(data, "key")))
				return "error";
			lock (m_Lock)
			{
				Dictionary<string, string> vTable = Table(strKey);
				List<string> vValues = new List<string>();
				foreach (string strField in Json.List(data, "array"))
				{
					string strValue;
					vValues.Add(vTable.TryGetValue(strField, out strValue) ? Json.Quote(strValue) : "null");
				}
				return Json.Array(vValues, false);
			}
		}

		private Dictionary<string, string> Table(string strKey)
		{
			Dictionary<string, string> vTable;
			if (!m_vHashtables.TryGetValue(strKey, out vTable))
			{
				vTable = new Dictionary<string, string>();
				m_vHashtables[strKey] = vTable;
			}
			return vTable;
		}

		// A stored hashtable field, or null (for tests).
		public string GetHashtableValue(string strKey, string strField)
		{
			lock (m_Lock)
			{
				string strValue;
				return Table(strKey).TryGetValue(strField, out strValue) ? strValue : null;
			}
		}
		#endregion

		#region IDID accounts
		// create_idid: {user_guid:platform id, user_data:"{\"id\":\"\",\"al\":alias,\"av\":\"n\"}"} -> {"idid":"n"}.
		// A known platform id gets its idid back; broken user data gets the plain text "error".
		public string CreateIdid(string strData)
		{
			JsonElement data;
			if (!Json.TryObject(strData, out data))
				return "error";
			string strPlatform = Json.Field(data, "user_guid");
			Dictionary<string, string> vUser = Json.Map(data, "user_data");
			if (string.IsNullOrEmpty(strPlatform) || !vUser.ContainsKey("al"))
				return "error";
			lock (m_Lock)
			{
				string strIdid;
				if (!Table(AuthsTable).TryGetValue(strPlatform, out strIdid))
				{
					strIdid = (m_nNextIdid++).ToString(CultureInfo.InvariantCulture);
					Table(AuthsTable)[strPlatform] = strIdid;
					string strAvatar;
					vUser.TryGetValue("av", out strAvatar);
					Table(UserDataTable)[strIdid] = Pack(strIdid, vUser["al"], strAvatar ?? "0");
				}
				return "{\"idid\":" + Json.Quote(strIdid) + "}";
			}
		}

		// idid_edituserdata: {id, alias, avatar} -> "ok", or "not found" for an unknown idid
		public string EditUserdata(string strData)
		{
			JsonElement data;
			if (!Json.TryObject(strData, out data))
				return "error";
			string strIdid = Json.Field(data, "id") ?? string.Empty;
			lock (m_Lock)
			{
				if (!Table(UserDataTable).ContainsKey(strIdid))
					return "not found";
				Table(UserDataTable)[strIdid] = Pack(strIdid, Json.Field(data, "alias") ?? string.Empty, Json.Field(data, "avatar") ?? "0");
			}
			return "ok";
		}

		// registerfb_idid: {user_fb, user_idid} -> "ok"
		public string RegisterFb(string strData)
		{
			JsonElement data;
			if (!Json.TryObject(strData, out data))
				return "error";
			string strFb = Json.Field(data, "user_fb");
			string strIdid = Json.Field(data, "user_idid");
			if (string.IsNullOrEmpty(strFb) || string.IsNullOrEmpty(strIdid))
				return "error";
			lock (m_Lock)
			{
				Table(FacebookTable)[strFb] = strIdid;
			}
			return "ok";
		}

		// idid_fb2userdata: ["facebook id",...] -> {"facebook id":"packed user data",...} for the registered ones
		public string Fb2Userdata(string strData)
		{
			lock (m_Lock)
			{
				List<string> vPairs = new List<string>();
				foreach (string strFb in Json.ListOf(strData))
				{
					string strIdid;
					string strPacked;
					if (Table(FacebookTable).TryGetValue(strFb, out strIdid) && Table(UserDataTable).TryGetValue(strIdid, out strPacked))
						vPairs.Add(Json.Quote(strFb) + ":" + Json.Quote(strPacked));
				}
				return "{" + string.Join(",", vPairs) + "}";
			}
		}

		// idid_platform2userdata: ["platform id",...] -> ["packed user data",...] for the ids with an account
		public string Platform2Userdata(string strData)
		{
			lock (m_Lock)
			{
				List<string> vUsers = new List<string>();
				foreach (string strPlatform in Json.ListOf(strData))
				{
					string strIdid;
					string strPacked;
					if (Table(AuthsTable).TryGetValue(strPlatform, out strIdid) && Table(UserDataTable).TryGetValue(strIdid, out strPacked))
						vUsers.Add(strPacked);
				}
				return Json.Array(vUsers, true);
			}
		}

		// idid_emergency_score_submit: {ids:"[platform ids]", scores:"[n...]"} -> "ok"; the score of each platform id
		// with an account goes to the global board under its idid
		public string EmergencyScoreSubmit(string strData)
		{
			JsonElement data;
			if (!Json.TryObject(strData, out data))
				return "error";
			List<string> vIds = Json.List(data, "ids");
			List<string> vScores = Json.List(data, "scores");
			lock (m_Lock)
			{
				for (int i = 0; i < vIds.Count && i < vScores.Count; i++)
				{
					string strIdid;
					int nScore;
					if (Table(AuthsTable).TryGetValue(vIds[i], out strIdid) && int.TryParse(vScores[i], out nScore))
						PutScore(GlobalBoard, strIdid, nScore);
				}
			}
			return "ok";
		}

		// find_user_by_idid: the idid as plain text (no JSON) -> the packed user data, or the plain text "not found"
		public string FindUserByIdid(string strData)
		{
			lock (m_Lock)
			{
				string strPacked;
				return Table(UserDataTable).TryGetValue((strData ?? string.Empty).Trim(), out strPacked) ? strPacked : "not found";
			}
		}

		private Dictionary<string, string> UserData(string strIdid)
		{
			string strPacked;
			if (!Table(UserDataTable).TryGetValue(strIdid, out strPacked))
				return null;
			return Json.MapOf(strPacked);
		}

		// The game's packed user data (IDServiceFriendData.Pack): {"id":..., "al":..., "av":"n"}.
		private static string Pack(string strIdid, string strAlias, string strAvatar)
		{
			return "{\"id\":" + Json.Quote(strIdid) + ",\"al\":" + Json.Quote(strAlias) + ",\"av\":" + Json.Quote(strAvatar) + "}";
		}
		#endregion

		#region refunds
		// set_refund: {uid, refund_data:"{key:value...}"} -> "ok"
		public string SetRefund(string strData)
		{
			JsonElement data;
			if (!Json.TryObject(strData, out data))
				return "error";
			string strUid = Json.Field(data, "uid");
			if (string.IsNullOrEmpty(strUid))
				return "error";
			lock (m_Lock)
			{
				m_vRefunds[strUid] = Json.Field(data, "refund_data") ?? "{}";
			}
			return "ok";
		}

		// get_refund: {uid} (or the uid as plain text) -> the refund_data text set for it, once (it is then
		// removed, so a refund is handed out one time), or the plain text "not found"
		public string GetRefund(string strData)
		{
			JsonElement data;
			string strUid = Json.TryObject(strData, out data) ? Json.Field(data, "uid") : (strData ?? string.Empty).Trim();
			lock (m_Lock)
			{
				string strRefund;
				if (string.IsNullOrEmpty(strUid) || !m_vRefunds.TryGetValue(strUid, out strRefund))
					return "not found";
				m_vRefunds.Remove(strUid);
				return strRefund;
			}
		}
		#endregion
	}

	// Small JSON helpers over System.Text.Json. The game often sends a list or an object as JSON text
	// inside a field of its JSON ("uids":"[\"1\",\"2\"]"); List and Map read either form.
	internal static class Json
	{
		public static bool TryObject(string strText, out JsonElement element)
		{
			element = default(JsonElement);
			if (!TryParse(strText, out element))
				return false;
			return element.ValueKind == JsonValueKind.Object;
		}

		private static bool TryParse(string strText, out JsonElement element)
		{
			element = default(JsonElement);
			if (string.IsNullOrWhiteSpace(strText))
				return false;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(strText))
					element = doc.RootElement.Clone();
				return true;
			}
			catch (JsonException)
			{
				return false;
			}
		}

		// A field as text (a string's value, or a number's or other value's JSON text), or null if missing.
		public static string Field(JsonElement obj, string strName)
		{
			JsonElement value;
			if (obj.ValueKind != JsonValueKind.Object || !obj.TryGetProperty(strName, out value))
				return null;
			return Text(value);
		}

		private static string Text(JsonElement value)
		{
			switch (value.ValueKind)
			{
				case JsonValueKind.String:
					return value.GetString();
				case JsonValueKind.Null:
					return null;
				default:
					return value.GetRawText();
			}
		}

		public static List<string> List(JsonElement obj, string strName)
		{
			JsonElement value;
			if (obj.ValueKind != JsonValueKind.Object || !obj.TryGetProperty(strName, out value))
				return new List<string>();
			if (value.ValueKind == JsonValueKind.String)
				return ListOf(value.GetString());
			return ListFrom(value);
		}

		public static List<string> ListOf(string strText)
		{
			JsonElement element;
			if (!TryParse(strText, out element))
				return new List<string>();
			return ListFrom(element);
		}

		private static List<string> ListFrom(JsonElement element)
		{
			List<string> vList = new List<string>();
			if (element.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement item in element.EnumerateArray())
					vList.Add(Text(item));
			}
			return vList;
		}

		public static Dictionary<string, string> Map(JsonElement obj, string strName)
		{
			JsonElement value;
			if (obj.ValueKind != JsonValueKind.Object || !obj.TryGetProperty(strName, out value))
				return new Dictionary<string, string>();
			if (value.ValueKind == JsonValueKind.String)
				return MapOf(value.GetString());
			return MapFrom(value);
		}

		public static Dictionary<string, string> MapOf(string strText)
		{
			JsonElement element;
			if (!TryParse(strText, out element))
				return new Dictionary<string, string>();
			return MapFrom(element);
		}

		private static Dictionary<string, string> MapFrom(JsonElement element)
		{
			Dictionary<string, string> vMap = new Dictionary<string, string>();
			if (element.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty property in element.EnumerateObject())
					vMap[property.Name] = Text(property.Value);
			}
			return vMap;
		}

		// A JSON array of the items: quoted as strings, or taken as JSON text already.
		public static string Array(IEnumerable<string> vItems, bool bQuote)
		{
			StringBuilder sb = new StringBuilder("[");
			foreach (string strItem in vItems)
			{
				if (sb.Length > 1)
					sb.Append(',');
				sb.Append(bQuote ? Quote(strItem) : strItem);
			}
			return sb.Append(']').ToString();
		}

		public static string Quote(string strText)
		{
			if (strText == null)
				return "null";
			StringBuilder sb = new StringBuilder("\"");
			foreach (char c in strText)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			return sb.Append('"').ToString();
		}
	}
}
