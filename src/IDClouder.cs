using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IDCloudEditorBinding : MonoBehaviour 
{
    // Event handlers
    public static event Action EventSendingToCloudSuccess;
    public static event Action<string> EventSendingToCloudFailed;
    
    public static event Action<string> EventLoadingFromCloudSuccess;
    public static event Action<string> EventLoadingFromCloudFailed;

	private const float MAX_WAIT_TIME = 3f;
	
    private void Awake()
    {
        // keep this alive and since it's on its own empty gameObject we don't have to worry about what ends up in there
        DontDestroyOnLoad( gameObject );
    }
	
	
	/// <summary>
	/// Starts loading the data from the simulated cloud
	/// </summary>
	public void LoadFromCloud()
	{
#if UNITY_ANDROID && !UNITY_EDITOR
		HerokuStatistics.getCloudFile( CloudFileName, EvCloudFileLoaded );
#else
		StartCoroutine( CorLoadFromCloud() );
#endif
	}
	
	public void SendToCloud( string strJSon )
	{
#if UNITY_ANDROID && !UNITY_EDITOR
		HerokuStatistics.sendCloudFile( CloudFileName, strJSon, EvCloudFileSent );
#else
		StartCoroutine( CorSaveToCloud( strJSon ) );
#endif
	}
	
#if UNITY_ANDROID && !UNITY_EDITOR
	// On the device the game's server keeps the player's cloud data, a file named after the platform player;
	// the server's answer ends the send or the load.
	private static string CloudFileName
	{
		get { return TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier; }
	}
	
	private void EvCloudFileSent( string strAnswer )
	{
		if ( strAnswer == "ok" )
		{
			if ( EventSendingToCloudSuccess != null )
			{
				EventSendingToCloudSuccess();
			}
		}
		else if ( EventSendingToCloudFailed != null )
		{
			EventSendingToCloudFailed( strAnswer );
		}
		
		Destroy( gameObject );
	}
	
	private void EvCloudFileLoaded( bool bSuccess, string strData )
	{
		if ( bSuccess )
		{
			if ( EventLoadingFromCloudSuccess != null )
			{
				EventLoadingFromCloudSuccess( strData );
			}
		}
		else if ( EventLoadingFromCloudFailed != null )
		{
			EventLoadingFromCloudFailed( strData );
		}
		
		Destroy( gameObject );
	}
#endif
	
	
	private IEnumerator CorLoadFromCloud()
	{
		yield return new WaitForSeconds( UnityEngine.Random.value * MAX_WAIT_TIME );
		
		if ( UnityEngine.Random.value >= 0.5f )
		{
			if ( EventLoadingFromCloudSuccess != null )
			{
				EventLoadingFromCloudSuccess( LoadDataFromFile() );
			}
		}
		else
		{
			if ( EventLoadingFromCloudFailed != null )
			{
				EventLoadingFromCloudFailed( "LoadingFromCloudFailed" );
			}
		}
		
		Destroy( gameObject );
	}
	
	
	
	
	private IEnumerator CorSaveToCloud( string strData )
	{
		yield return new WaitForSeconds( UnityEngine.Random.value * MAX_WAIT_TIME );
		
		if ( UnityEngine.Random.value >= 0.5f )
		{
			SaveDataToFile( strData );
			if ( EventSendingToCloudSuccess != null )
			{
				EventSendingToCloudSuccess();
			}
		}
		else
		{
			if ( EventSendingToCloudFailed != null )
			{
				EventSendingToCloudFailed( "EventSendingToCloudFailed" );
			}
		}
		
		Destroy( gameObject );
	}
	
	// my editor managed saving and loading routine, to be sure that I don't crash on Load
	private string LoadDataFromFile()
	{
		try
		{
			if ( System.IO.File.Exists(Application.dataPath + "/#DebugStuff/CloudData.txt") )
			{
				return System.IO.File.ReadAllText(Application.dataPath + "/#DebugStuff/CloudData.txt");
			}
		}
		catch( Exception refEx )
		{
			Debug.LogError( "LoadDataFromFile FAILED! -> " + refEx.Message );
		}
		
		return string.Empty;
	}
	
	private void SaveDataToFile( string strData )
	{
		try
		{
			System.IO.File.WriteAllText( Application.dataPath + "/#DebugStuff/CloudData.txt", strData );
		}
		catch( Exception refEx )
		{
			Debug.LogError( "SaveDataToFile FAILED! -> " + refEx.Message );
		}
	}
}

public class IDCloudWrapperEditor
{
	private static bool m_bIsSendingData = false;
	private static bool m_bIsLoadingData = false;

	// the value read from player prefs; only this value will be used to decide if I should check the settings
	private static bool m_bCloudEnabled = false;

	private static bool m_bCloudAvailable = true;

	// string to object dictionary
	private static Dictionary< string, string >	m_vDataForCloud = new Dictionary< string, string >();

	// if it contains data we need to consume it, and destroy the string
	private static string						m_strDataFromCloud = string.Empty;

	public static event Action EventNewDataFromCloud;

	static IDCloudWrapperEditor()
	{
		m_bCloudEnabled = PlayerPrefs.GetInt( "iCloudEnabled", 0 ) == 1;
		
		IDCloudEditorBinding.EventSendingToCloudSuccess += EvSendingToCloudSuccess;
		IDCloudEditorBinding.EventSendingToCloudFailed 	+= EvSendingToCloudFailed;
		IDCloudEditorBinding.EventLoadingFromCloudSuccess += EvLoadingFromCloudSuccess;
		IDCloudEditorBinding.EventLoadingFromCloudFailed  += EvLoadingFromCloudFailed;
	}

	//
	// please use this wrapper as you would use PlayerPrefs,minding ONLY about the enabled property
	//

	/// <summary>
	/// Gets a value indicating whether this <see cref="IDCloudWrapperEditor"/> has data for cloud.
	/// </summary>
	/// <value>
	/// <c>true</c> if has data for cloud; otherwise, <c>false</c>.
	/// </value>
	/// <remarks>
	/// Shortcut for seeing if we don't have valuable data inside our dictionary
	/// </remarks>
	public static bool HasDataForCloud
	{
		get 
		{
			return m_vDataForCloud.Count > 0;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="IDCloudWrapperEditor"/> has data from cloud.
	/// </summary>
	/// <value>
	/// <c>true</c> if has data from cloud; otherwise, <c>false</c>.
	/// </value>
	/// <remarks>
	/// Use this to check if our APP has any data from cloud that needs to be digested
	/// </remarks>
	public static bool HasDataFromCloud
	{
		get
		{
			return !string.IsNullOrEmpty( m_strDataFromCloud );
		}
	}
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="IDCloudWrapperEditor"/> is used per application life time.
	/// </summary>
	/// <value>
	/// <c>true</c> if enabled; otherwise, <c>false</c>.
	/// </value>
	/// <remarks>
	/// This is our "Package" setting - Cloud Features are available only when this is set; the value is stored in the player prefs
	/// </remarks>
	public static bool CloudEnabled
	{
		get 
		{
			return m_bCloudEnabled;
		}
		set 
		{
			m_bCloudEnabled = value;
			
			if ( value )
			{
				PlayerPrefs.SetInt( "iCloudEnabled", 1 );
			}
			else
			{
				PlayerPrefs.SetInt( "iCloudEnabled", 0 );
			}
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="IDCloudWrapperEditor"/> can exchange/sync data;
	/// the setter has no effect
	/// </summary>
	/// <value>
	/// <c>true</c> if cloud available; otherwise, <c>false</c>.
	/// </value>
	public static bool CloudAvailable
	{
		get
		{
			return m_bCloudAvailable;
		}
		set
		{
		}
	}

	/// <summary>
	/// Initialize Cloud Services
	/// </summary>
	public static void Init()
	{
	}

	/// <summary>
	/// Save content of dictionary to "cloud", given CloudEnabled is True
	/// </summary>
	/// <remarks>
	/// we should not spam Save too much here, as it creates a G.O. on the stack
	/// </remarks>
	public static void Save()
	{
		if ( CloudEnabled && CloudAvailable && ! m_bIsSendingData && ! m_bIsLoadingData && m_vDataForCloud.Count > 0 )
		{
			m_bIsSendingData = true;
			GameObject go = new GameObject("CloudSender");
			IDCloudEditorBinding saver = go.AddComponent<IDCloudEditorBinding>();
			saver.SendToCloud( Prime31.Json.encode( m_vDataForCloud ) );
		}
	}

	/// <summary>
	/// Load content of cloud -> Object; Dictionary is not cleared, so you will have some mixture depending on how variables are updated
	/// </summary>
	/// <remarks>
	/// we should not spam Load here, as it creates a G.O. on the stack !!!!
	/// </remarks>
	public static void Load()
	{
		if ( CloudEnabled && CloudAvailable && ! m_bIsSendingData && ! m_bIsLoadingData )
		{
			m_bIsLoadingData = true;
			GameObject go = new GameObject("CloudLoader");
			IDCloudEditorBinding loader = go.AddComponent<IDCloudEditorBinding>();
			// just do a callback
			loader.LoadFromCloud();
		}
	}
	
	/// <summary>
	/// Determines whether this instance has key in the cloud 
	/// </summary>
	/// <remarks>
	/// Call this before any set/get/remove call,
	/// as I decided to use it similar to the standard EditorPref/PlayerPref c# wrappers
	/// </remarks>
	public static bool HasKeyForCloud( string strKey )
	{
		return m_vDataForCloud.ContainsKey( strKey );
	}

	

	//
	// now let's implement some wrappers for what we need, Set/Get for int, float and string
	//


	/// <summary>
	/// Sets an integer value for cloud.
	/// </summary>
	public static void SetIntForCloud( string strKey, int nVal )
	{
		if ( m_vDataForCloud.ContainsKey( strKey ) )
		{
			m_vDataForCloud[strKey] = nVal.ToString();
		}
		else
		{
			m_vDataForCloud.Add( strKey, nVal.ToString() );
		}
	}

	/// <summary>
	/// Gets an integer value for cloud.
	/// </summary>
	public static int GetIntForCloud( string strKey, int nDefaultVal = 0 )
	{
		if ( m_vDataForCloud.ContainsKey( strKey ) )
		{
			int nVal;
			if ( int.TryParse( m_vDataForCloud[strKey], out nVal ) )
			{
				return nVal;
			}
			
			return nDefaultVal;
		}
		
		return nDefaultVal;
	}

	/// <summary>
	/// Sets a float value for cloud.
	/// </summary>
	public static void SetFloatForCloud( string strKey, float fVal )
	{
		if ( m_vDataForCloud.ContainsKey( strKey ) )
		{
			m_vDataForCloud[strKey] = fVal.ToString();
		}
		else
		{
			m_vDataForCloud.Add( strKey, fVal.ToString() );
		}
	}

	/// <summary>
	/// Gets a float value for cloud.
	/// </summary>
	public static float GetFloatForCloud( string strKey, float fDefaultVal = 0.0f )
	{
		if ( m_vDataForCloud.ContainsKey( strKey ) )
		{
			float fVal;
			if ( float.TryParse( m_vDataForCloud[strKey], out fVal ) )
			{
				return fVal;
			}
			
			return fDefaultVal;
		}
		
		return fDefaultVal;
	}

	/// <summary>
	/// Sets a string for cloud.
	/// </summary>
	public static void SetStringForCloud( string strKey, string strVal )
	{
		if ( m_vDataForCloud.ContainsKey( strKey ) )
		{
			m_vDataForCloud[strKey] = strVal;
		}
		else
		{
			m_vDataForCloud.Add( strKey, strVal );
		}
	}

	/// <summary>
	/// Gets a string for cloud.
	/// </summary>
	public static string GetStringForCloud( string strKey, string strDefaultVal )
	{
		if ( m_vDataForCloud.ContainsKey( strKey ) )
		{
			return m_vDataForCloud[strKey];
		}
		
		return strDefaultVal;
	}

	/// <summary>
	/// Removes the key from the cloud.
	/// </summary>
	public static void RemoveKeyForCloud( string strKey )
	{
		if ( m_vDataForCloud.ContainsKey( strKey ) )
		{
			m_vDataForCloud.Remove( strKey );
		}
	}
	
	/// <summary>
	/// Consumes the data that was found in the cloud. DON'T FORGET TO CALL THIS BEFORE SAVING
	/// </summary>
	public static void ConsumeCloudData( out Dictionary< string, object > vData )
	{
		vData = null;
		
		if ( ! string.IsNullOrEmpty( m_strDataFromCloud ) )
		{
			try
			{
				vData = Prime31.Json.decode< Dictionary< string, object > >( m_strDataFromCloud );
			}
			catch( Exception refEx )
			{
				Debug.LogError( "IDCloudWrapperEditor -> ConsumeCloudData FAILED -> " + refEx.Message );
			}
			m_strDataFromCloud = string.Empty;
		}
	}
	
	/// <summary>
	/// Clears the cloud.
	/// </summary>
	public static void ClearCloud()
	{
        m_vDataForCloud.Clear();
		m_bIsSendingData = true;
		GameObject go = new GameObject( "CloudSender" );
		IDCloudEditorBinding saver = go.AddComponent< IDCloudEditorBinding >();
		saver.SendToCloud( Prime31.Json.encode( m_vDataForCloud ) );
	}
	
	/// <summary>
	/// Debug Function that walks all keys in our dictionary
	/// </summary>
	public static void PrintKeysForCloud()
	{
        Dictionary< string,string>.Enumerator iter = m_vDataForCloud.GetEnumerator();
		while( iter.MoveNext() )
		{
		}
	}
	
	
	//
	// Event handlers
	//
	private static void EvSendingToCloudSuccess()
	{
		m_bIsSendingData = false;
	}

	private static void EvSendingToCloudFailed( string strError )
	{
		m_bIsSendingData = false;
	}
	
	private static void EvLoadingFromCloudSuccess( string strJSon )
	{
		bool bNewData = m_bIsLoadingData && ! string.IsNullOrEmpty( strJSon );
		if ( bNewData )
		{
			m_strDataFromCloud = strJSon;
		}
		
		m_bIsLoadingData = false;
		if ( bNewData && EventNewDataFromCloud != null )
		{
			EventNewDataFromCloud();
		}
	}
	
	private static void EvLoadingFromCloudFailed( string strError )
	{
		// no data from cloud
		
		m_bIsLoadingData = false;
	}
	
	public static void ClearDownloadedData()
	{
		m_bIsLoadingData = false;
		// Clear the cached data WITHOUT consuming it
		m_strDataFromCloud = string.Empty;
	}
}
