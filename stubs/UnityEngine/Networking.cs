// Stand-in for the Unity engine's networking: WWW and WWWForm. The request is made at once, inside the WWW
// constructor (so isDone is true when the game yields on it): real HTTP, but only to loopback. The game's
// server hosts are mapped to loopback by EngineLoop.AddressMap; any other host ends in an error, as on a
// device offline. file:// addresses read the local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_vFields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_vFields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
	}

	public class WWW
	{
		const string OFFLINE = "Cannot resolve destination host";

		// No proxy and no redirects: a request never leaves this machine.
		static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(10) };

		readonly byte[] m_vBytes = new byte[0];
		readonly string m_strError;
		readonly string m_strUrl;
		Texture2D m_Texture;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			m_strUrl = url;
			try
			{
				m_vBytes = Fetch(url, form, out m_strError);
			}
			catch (Exception e)
			{
				m_strError = e.Message;
			}
			if (m_vBytes == null)
				m_vBytes = new byte[0];
		}

		public bool isDone { get { return true; } }

		// Nothing to release: the request ended in the constructor.
		public void Dispose() { }

		public string error { get { return m_strError; } }

		public byte[] bytes { get { return m_vBytes; } }

		public string text { get { return Encoding.UTF8.GetString(m_vBytes); } }

		public int size { get { return m_vBytes.Length; } }

		// The downloaded picture (nothing is drawn: it holds the file's bytes); null after an error.
		public Texture2D texture
		{
			get
			{
				if (m_strError != null || m_vBytes.Length == 0)
					return null;
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(2, 2);
					m_Texture.LoadImage(m_vBytes);
				}
				return m_Texture;
			}
		}

		// A silent placeholder clip named after the file.
		public AudioClip GetAudioClip(bool threeD)
		{
			AudioClip clip = new AudioClip();
			clip.name = Path.GetFileNameWithoutExtension(m_strUrl ?? "");
			return clip;
		}

		// Returns the body; error is null on success, else the reason.
		static byte[] Fetch(string url, WWWForm form, out string error)
		{
			error = null;
			Uri uri;
			if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				error = "Malformed URL";
				return null;
			}
			if (uri.IsFile)
			{
				if (File.Exists(uri.LocalPath))
					return File.ReadAllBytes(uri.LocalPath);
				error = "Couldn't open file " + uri.LocalPath;
				return null;
			}
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
			{
				error = "Unsupported protocol";
				return null;
			}
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				error = OFFLINE;
				return null;
			}
			string target = null;
			foreach (KeyValuePair<string, string> p in EngineLoop.AddressMap)
				if (string.Equals(p.Key, uri.Host, StringComparison.OrdinalIgnoreCase))
					target = p.Value.TrimEnd('/') + uri.PathAndQuery;
			if (target == null)
				target = uri.AbsoluteUri;
			Uri to;
			if (!Uri.TryCreate(target, UriKind.Absolute, out to) || !to.IsLoopback)
			{
				error = OFFLINE;
				return null;
			}
			HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, to);
			if (form != null)
				request.Content = new FormUrlEncodedContent(form.m_vFields);
			try
			{
				using (HttpResponseMessage response = s_Client.Send(request))
				{
					MemoryStream body = new MemoryStream();
					response.Content.ReadAsStream().CopyTo(body);
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					return body.ToArray();
				}
			}
			catch (HttpRequestException e)
			{
				error = e.HttpRequestError == HttpRequestError.NameResolutionError ? OFFLINE : e.Message;
			}
			catch (TaskCanceledException)
			{
				error = "Request timeout";
			}
			return null;
		}
	}
}
