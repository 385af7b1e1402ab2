// Stand-in for the game's own server: a loopback HTTP server that answers the NetTransporter destinations
// (POST <base><destination>, form fields "data" and "hash"), getcountry, and the remote config and ads
// config files. It dispatches by path alone, so every server host of the game can be mapped to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
	public class Server
	{
		// Path of the remote config file (SimpleConfigManager) and of the ads config file (IDAdsManager's
		// inspector URL _AdsConfigURL_Android, which the host sets to this path).
		public const string ConfigFilePath = "/news/sf_2014_conf_v1.json";
		public const string AdsConfigFilePath = "/ads/config_android.json";

		private HttpListener m_Listener;
		private Thread m_thLoop;
		private string m_strBaseAddress;
		private readonly Store m_Store = new Store();
		private readonly Dictionary<string, Func<string, string>> m_vDestinations = new Dictionary<string, Func<string, string>>();
		private readonly List<string> m_vRequests = new List<string>();

		public Server()
		{
			Store s = m_Store;
			// NetConfig, SystemVersion
			m_vDestinations["get_config_android"] = s.GetConfig;
			m_vDestinations["get_version_data"] = s.GetVersionData;
			// IDLeaderboards
			m_vDestinations["set_highscore"] = s.SetHighscore;
			m_vDestinations["get_highscores"] = s.GetHighscores;
			m_vDestinations["get_highscoresIDID"] = s.GetHighscores;
			m_vDestinations["get_highallscoresIDID"] = s.GetAllScores;
			// HerokuStatistics: statistics and counters
			m_vDestinations["get_stats"] = s.GetStats;
			m_vDestinations["send_stats"] = s.SendStats;
			m_vDestinations["counter_inc"] = s.CounterInc;
			m_vDestinations["counter_dec"] = s.CounterDec;
			m_vDestinations["counter_get"] = s.CounterGet;
			m_vDestinations["counters_get"] = s.CountersGet;
			// HerokuStatistics: cloud files, server time, cache, hashtables
			m_vDestinations["send_cloud_file"] = s.SendCloudFile;
			m_vDestinations["get_cloud_file"] = s.GetCloudFile;
			m_vDestinations["get_nowUTC"] = s.GetNowUtc;
			m_vDestinations["push_to_cache"] = s.PushToCache;
			m_vDestinations["pull_from_cache"] = s.PullFromCache;
			m_vDestinations["hashtable_mset"] = s.HashtableMset;
			m_vDestinations["hashtable_mget"] = s.HashtableMget;
			// HerokuStatistics: the IDID accounts
			m_vDestinations["create_idid"] = s.CreateIdid;
			m_vDestinations["idid_edituserdata"] = s.EditUserdata;
			m_vDestinations["registerfb_idid"] = s.RegisterFb;
			m_vDestinations["idid_fb2userdata"] = s.Fb2Userdata;
			m_vDestinations["idid_platform2userdata"] = s.Platform2Userdata;
			m_vDestinations["idid_emergency_score_submit"] = s.EmergencyScoreSubmit;
			m_vDestinations["find_user_by_idid"] = s.FindUserByIdid;
			// DialogRefund, and what the missing IDRefundator fetches
			m_vDestinations["set_refund"] = s.SetRefund;
			m_vDestinations["get_refund"] = s.GetRefund;
			// Tournament: the current tournament
			m_vDestinations["get_tournament"] = s.GetTournament;
		}

		// The stored data and the settings (config flags, country, version data, files).
		public Store Data { get { return m_Store; } }

		// "http://127.0.0.1:PORT" once started, else null.
		public string BaseAddress { get { return m_strBaseAddress; } }

		// Method and path of every request answered so far, for instance "POST /counter_inc".
		public List<string> Requests
		{
			get
			{
				lock (m_vRequests)
				{
					return new List<string>(m_vRequests);
				}
			}
		}

		// Listens on 127.0.0.1 on a free port.
		public void Start()
		{
			if (m_Listener != null)
				return;

			for (int nTry = 0; nTry < 20 && m_Listener == null; nTry++)
			{
				int nPort = FindFreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + nPort + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException)
				{
					listener.Close();
					continue;
				}
				m_Listener = listener;
				m_strBaseAddress = "http://127.0.0.1:" + nPort;
			}
			if (m_Listener == null)
				throw new InvalidOperationException("GameServer: no free port on 127.0.0.1");

			m_thLoop = new Thread(Loop);
			m_thLoop.IsBackground = true;
			m_thLoop.Name = "GameServer";
			m_thLoop.Start(m_Listener);
		}

		public void Stop()
		{
			HttpListener listener = m_Listener;
			if (listener == null)
				return;
			m_Listener = null;
			m_strBaseAddress = null;
			listener.Close();
			if (m_thLoop != null && m_thLoop != Thread.CurrentThread)
				m_thLoop.Join(2000);
			m_thLoop = null;
		}

		private static int FindFreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int nPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return nPort;
		}

		// Answers one request at a time until the listener is closed.
		private void Loop(object oListener)
		{
			HttpListener listener = (HttpListener)oListener;
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Answer(context);
				}
				catch (Exception)
				{
					// a broken request or a closed connection: go on with the next one
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string strPath = request.Url.AbsolutePath;
			lock (m_vRequests)
			{
				m_vRequests.Add(request.HttpMethod + " " + strPath);
			}

			int nStatus = 200;
			string strReply;
			string strType = "text/plain";
			Func<string, string> handler;
			string strFile;
			if (m_vDestinations.TryGetValue(strPath.TrimStart('/'), out handler))
			{
				Dictionary<string, string> vForm = ReadForm(request);
				string strData;
				if (!vForm.TryGetValue("data", out strData))
					strData = string.Empty;
				// The "hash" field (salted SHA-1 of data) is accepted and not checked.
				strReply = handler(strData);
			}
			else if (strPath == "/getcountry")
			{
				strReply = m_Store.GetCountry();
				strType = "application/json";
			}
			else if ((strFile = m_Store.GetFile(strPath)) != null)
			{
				strReply = strFile;
				strType = "application/json";
			}
			else
			{
				nStatus = 404;
				strReply = "not found";
			}

			byte[] vBody = Encoding.UTF8.GetBytes(strReply ?? string.Empty);
			HttpListenerResponse response = context.Response;
			response.StatusCode = nStatus;
			response.ContentType = strType + "; charset=utf-8";
			response.ContentLength64 = vBody.Length;
			response.OutputStream.Write(vBody, 0, vBody.Length);
			response.OutputStream.Close();
		}

		// Form fields of a POST (url-encoded or multipart), or of the query string of a GET.
		private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			Dictionary<string, string> vForm = new Dictionary<string, string>();
			string strBody = string.Empty;
			if (request.HasEntityBody)
			{
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
					strBody = reader.ReadToEnd();
			}
			string strType = request.ContentType ?? string.Empty;
			if (strType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
				ReadMultipart(strBody, strType, vForm);
			else if (strBody.Length > 0)
				ReadUrlEncoded(strBody, vForm);
			else if (request.Url.Query.Length > 1)
				ReadUrlEncoded(request.Url.Query.Substring(1), vForm);
			return vForm;
		}

		private static void ReadUrlEncoded(string strText, Dictionary<string, string> vForm)
		{
			foreach (string strPair in strText.Split('&'))
			{
				if (strPair.Length == 0)
					continue;
				int nEq = strPair.IndexOf('=');
				string strName = nEq < 0 ? strPair : strPair.Substring(0, nEq);
				string strValue = nEq < 0 ? string.Empty : strPair.Substring(nEq + 1);
				vForm[WebUtility.UrlDecode(strName)] = WebUtility.UrlDecode(strValue);
			}
		}

		private static void ReadMultipart(string strBody, string strType, Dictionary<string, string> vForm)
		{
			int nAt = strType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (nAt < 0)
				return;
			string strBoundary = strType.Substring(nAt + 9).Trim().Trim('"');
			int nSemi = strBoundary.IndexOf(';');
			if (nSemi >= 0)
				strBoundary = strBoundary.Substring(0, nSemi);

			foreach (string strPart in strBody.Split(new string[] { "--" + strBoundary }, StringSplitOptions.None))
			{
				int nHead = strPart.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				if (nHead < 0)
					continue;
				string strHeaders = strPart.Substring(0, nHead);
				int nName = strHeaders.IndexOf("name=\"", StringComparison.OrdinalIgnoreCase);
				if (nName < 0)
					continue;
				nName += 6;
				int nEnd = strHeaders.IndexOf('"', nName);
				if (nEnd < 0)
					continue;
				string strValue = strPart.Substring(nHead + 4);
				if (strValue.EndsWith("\r\n", StringComparison.Ordinal))
					strValue = strValue.Substring(0, strValue.Length - 2);
				vForm[strHeaders.Substring(nName, nEnd - nName)] = strValue;
			}
		}
	}
}
