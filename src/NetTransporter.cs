/*
 * Sends one POST request per call to a game server. SendData creates a dedicated GameObject
 * carrying a NetTransporter, chooses the base URL from the reloaded flag, and starts Send. After a
 * short random delay, the coroutine posts the data with its SHA1 hash, reports the outcome to the
 * stored callback, and destroys its own GameObject. The callback gets true with the response text,
 * possibly empty, or false with an error message.
 */
using UnityEngine;
using System;
using System.Collections;

public class NetTransporter : MonoBehaviour
{
	static string server_url = "https://game-server.example/";
	static string server_reloaded_url = "https://game-reload-server.example/";
	
	public string _URL;
	public string _Destination; //POST argument
	public string _Data; //POST argument
	public string _ID;
	public string _Hash;
	
	private Action<bool, string> _onComplete;
	
	void Awake()
	{
		DontDestroyOnLoad( gameObject );
	}
	
	public static NetTransporter SendData(string Destination, string Data, Action<bool, string> onCompleteCallback, bool reloaded = false )
	{
		// The GUID gives each transporter GameObject a unique name.
		string id = Guid.NewGuid().ToString();
		GameObject go = new GameObject( "Transporter " + id );
		NetTransporter transporter = go.AddComponent<NetTransporter>();
		
		transporter._Destination = Destination;
		transporter._ID = id;
		transporter._Data = Data;
		transporter._onComplete = onCompleteCallback;
		
		if (reloaded)
			transporter._URL = server_reloaded_url;
		else
			transporter._URL = server_url;
		
		transporter.Send();
		
		return transporter;
	}
	
	public void Send()
	{
		// When offline, the callback fires synchronously, before SendData returns.
		if( Application.internetReachability != NetworkReachability.NotReachable )
			StartCoroutine( "_Send", server_url );
		else
		{
			if( _onComplete != null )
				_onComplete( false, "InternetReachability = NotReachable" );
			Terminate();
		}
	}
	
	private void Terminate()
	{
		Destroy( gameObject );
	}
	
	private IEnumerator _Send( string url )
	{
		// Waits a random 10 to 50 ms before building the request.
		float delay = UnityEngine.Random.Range( 0.01f, 0.05f);
		yield return new WaitForSeconds( delay );
		
		string URL = _URL + _Destination;
		
		WWWForm form = new WWWForm();
		form.AddField( "data", _Data );
		form.AddField( "hash", SHA1.Hash(_Data) );
		
		WWW www = new WWW(URL, form);
		
		yield return www;
		
		if (!String.IsNullOrEmpty(www.error))
		{
			if (_onComplete != null)
				_onComplete(false, "www.error = "+www.error);
		}
		else if (!String.IsNullOrEmpty(www.text))
		{
			if (_onComplete != null)
				_onComplete( true, www.text );
		}
		else
		{
			if (_onComplete != null)
				_onComplete(true, String.Empty);
		}
		Terminate();
	}
	
	[System.Diagnostics.Conditional("DEBUG_NET_TRANSPORTER")]
	static public void Log(string strMessage) { Debug.Log(strMessage); }
}
