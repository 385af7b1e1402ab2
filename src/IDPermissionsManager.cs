/*
 * Tracks the grant state of three Android permissions through the Prime31 Etcetera plugin and runs
 * the request flow for them. The static constructor reads the current states and the saved list of
 * permissions already explained to the user. RequestPermission then shows an explanation alert, a
 * final notice or the system dialog. Alert handlers and the system result callback write back
 * through SetPermission, which raises EventPermissionChanged. Resuming the app re-reads the states
 * and raises the event only for changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class IDPermissionsManager : Prime31.AbstractManager
{
	public const string PERM_WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
	public const string PERM_READ_PHONE_STATE = "android.permission.READ_PHONE_STATE";
	public const string PERM_GET_ACCOUNTS = "android.permission.GET_ACCOUNTS";
	public static event Action<string, bool> EventPermissionChanged;

	/// <summary>
	/// Used both to send requests and to pick this class's answers out of the shared result event.
	/// </summary>
	public const int PERM_REQUEST_CODE = 124370;
	
	/// <summary>
	/// Holds only the permissions checked in CheckPermissions; any other name is reported as
	/// unsupported.
	/// </summary>
	private static Dictionary<string, bool> m_vPermissionsDict = new Dictionary<string, bool>();
	/// <summary>
	/// Persisted as JSON under the "PermissionsWarned" PlayerPrefs key so the warned state survives
	/// restarts.
	/// </summary>
	private static List<string> m_vPermissionsWarned = new List<string>();
	/// <summary>
	/// The permission the open alert is about; showing a second alert before a button press
	/// replaces it.
	/// </summary>
	private static string m_strAlertPermission;


	public static bool IsPermissionDialogBlocked(string strPermission)
	{
		// True once the user has seen the explanation and the system no longer asks for a
		// rationale.
		return m_vPermissionsWarned.Contains(strPermission) && !Prime31.EtceteraAndroid.shouldShowRequestPermissionRationale(strPermission);
	}
	
	public static bool IsPermissionWarned(string strPermission)
	{
		return m_vPermissionsWarned.Contains(strPermission);
	}

	static IDPermissionsManager()
	{
		Prime31.AbstractManager.initialize( typeof( IDPermissionsManager ) );
		// Seeds the dictionary without raising events, because CheckPermission adds new keys
		// silently.
		CheckPermissions();
		
		if(PlayerPrefs.HasKey("PermissionsWarned"))
		{
			string strPermissionsWarned = PlayerPrefs.GetString("PermissionsWarned");
			m_vPermissionsWarned = Prime31.Json.decode<List<string>>(strPermissionsWarned, null);
		}
	}

	public static void PermissionWarned(string strPermission)
	{
		if(!m_vPermissionsWarned.Contains(strPermission))
		{
			m_vPermissionsWarned.Add(strPermission);
			string strPermissionsWarned = Prime31.JsonExtensions.toJson(m_vPermissionsWarned);
			PlayerPrefs.SetString("PermissionsWarned", strPermissionsWarned);
		}
	}

	public static void Init()
	{
	}

	/// <summary>
	/// A pending rationale wins and marks the permission warned. A previously warned permission
	/// gets a single-button notice. Only a never-warned permission without a rationale goes
	/// straight to the system dialog.
	/// </summary>
	public static void RequestPermission(string strPermission, string strTitle, string strDescription, bool bWarn = false)
	{
		if(m_vPermissionsDict.ContainsKey(strPermission))
		{
			if(Prime31.EtceteraAndroid.shouldShowRequestPermissionRationale(strPermission))
			{
				PermissionWarned(strPermission);
				ShowWarningRequestDialog(strPermission, strTitle, strDescription);
			}
			else if(m_vPermissionsWarned.Contains(strPermission))
			{
				ShowPostWarningRequestDialog(strPermission, strTitle, strDescription);
			}
			else
			{
				SystemRequestPermission(strPermission);
			}
		}
		else
		{
			UnityEngine.Debug.LogWarning("Unsupported permission! - " + strPermission);
		}
	}

	public static void SystemRequestPermission(string strPermission)
	{
		// Removing first keeps exactly one subscription when several requests are made before a
		// result arrives.
		Prime31.EtceteraAndroidManager.onRequestPermissionsResultEvent -= EvRequestPermissionsResult;
		Prime31.EtceteraAndroidManager.onRequestPermissionsResultEvent += EvRequestPermissionsResult;
		
		Prime31.EtceteraAndroid.requestPermissions(new string[] { strPermission } , PERM_REQUEST_CODE);
	}

	public static bool CheckSelfPermission(string strPermission)
	{
		if(m_vPermissionsDict.ContainsKey(strPermission))
		{
			return m_vPermissionsDict[strPermission];
		}
		else
		{
			UnityEngine.Debug.LogWarning("Unsupported permission! - " + strPermission);
		}

		return false;
	}




	//
	// Internals
	//

	private static void CheckPermissions()
	{
		CheckPermission(PERM_WRITE_EXTERNAL_STORAGE);
		CheckPermission(PERM_READ_PHONE_STATE);
		CheckPermission(PERM_GET_ACCOUNTS);
	}

	private static void CheckPermission(string strPermission)
	{
		bool bResult = Prime31.EtceteraAndroid.checkSelfPermission(strPermission);
		
		if(m_vPermissionsDict.ContainsKey(strPermission))
		{
			// Only real changes raise the event; a first-time add stays silent.
			if(m_vPermissionsDict[strPermission] != bResult)
			{
				m_vPermissionsDict[strPermission] = bResult;
				
				if(EventPermissionChanged != null)
				{
					EventPermissionChanged(strPermission, bResult);
				}
			}
		}
		else
		{
			m_vPermissionsDict.Add(strPermission, bResult);
		}
	}

	 /// <summary>
	 /// On resume (bPause false) the states are re-read to pick up changes made while the app was
	 /// in the background.
	 /// </summary>
	 private void OnApplicationPause(bool bPause)
	{
		if(!bPause)
		{
			CheckPermissions();
		}
	}
	
	private static void ShowPostWarningRequestDialog(string strPermission, string strTitle, string strDescription)
	{
		string strOk = LocalizationManager.singleton.GetText("ID_PERM_OK");

		string[] vButtons = new string[] {strOk};
		
		string strPostString = LocalizationManager.singleton.GetText("ID_PERM_SYSTEM");
			// The message is the description, a newline, then the localized system text.
			string strMsg = string.Format("{0}\n{1}", strDescription, strPostString);

		m_strAlertPermission = strPermission;
		IDEtceteraWrapper.AddAlertDelegate(EvAlertButtonPostWarningRequestPermission);
		
		IDEtceteraWrapper.ShowAlertWithTitleMessageAndButtons( "", strMsg, vButtons);	
	}

	private static void ShowWarningRequestDialog(string strPermission, string strTitle, string strDescription)
	{
		string strOk = LocalizationManager.singleton.GetText("ID_PERM_OK");
		string strCancel = LocalizationManager.singleton.GetText("ID_PERM_CANCEL");

		string[] vButtons = new string[] {strOk, strCancel};
		
		m_strAlertPermission = strPermission;
		IDEtceteraWrapper.AddAlertDelegate(EvAlertButtonWarningRequestPermission);
		
		IDEtceteraWrapper.ShowAlertWithTitleMessageAndButtons( "", strDescription, vButtons);
	}

	/// <summary>
	/// Unlike CheckPermission, this raises the event even when the value is unchanged; unknown
	/// names are ignored.
	/// </summary>
	private static void SetPermission(string strPermission, bool bResult)
	{
		if(m_vPermissionsDict.ContainsKey(strPermission))
		{
			m_vPermissionsDict[strPermission] = bResult;
				
			if(EventPermissionChanged != null)
			{
				EventPermissionChanged(strPermission, bResult);
			}
		}
	}
	
	//
	// Events
	//

	
	private static void EvAlertButtonPostWarningRequestPermission(string strButton)
	{
		// Any button counts as a refusal, and the handler unregisters itself so it runs once.
		IDEtceteraWrapper.RemoveAlertDelegate(EvAlertButtonPostWarningRequestPermission);
		SetPermission(m_strAlertPermission, false);
	}
	
	private static void EvAlertButtonWarningRequestPermission(string strButton)
	{
		IDEtceteraWrapper.RemoveAlertDelegate(EvAlertButtonWarningRequestPermission);
		
		// Compares the pressed button's label with the localized OK text, so the dialog has to
		// show that same string.
		if(LocalizationManager.singleton.GetText("ID_PERM_OK") == strButton)
		{
			SystemRequestPermission(m_strAlertPermission);
		}
		else
		{
			SetPermission(m_strAlertPermission, false);
		}
	}

	private static void EvRequestPermissionsResult(Prime31.EtceteraAndroidManager.PermissionsResult pPermissionResult)
	{
		// Results with other request codes are ignored and leave the subscription in place.
		if(pPermissionResult.requestCode == PERM_REQUEST_CODE)
		{
			Prime31.EtceteraAndroidManager.onRequestPermissionsResultEvent -= EvRequestPermissionsResult;
			
			for(int n = 0; n < pPermissionResult.permissions.Length; ++n)
			{
				// permissions and grantResults are parallel arrays; entry n of each describes the
				// same permission.
				SetPermission(pPermissionResult.permissions[n], pPermissionResult.grantResults[n]);
			}
		}
	}
	
	
	//
	// Code
	//

	[Conditional("ENABLE_LOGS")]
	protected static void Log(string msg)
	{
		// Calls to Log are removed at compile time unless ENABLE_LOGS is defined.
		UnityEngine.Debug.Log("<IDPermissionsManager>: " + msg);
	}
}
