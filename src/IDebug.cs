/*
 * Routes logging and assertions to the Unity console through methods marked Conditional. A call to
 * any of them is compiled only when a listed symbol is defined, and its arguments are not
 * evaluated otherwise. The lowercase log, warn and error methods format their arguments before
 * logging.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;
using System.Diagnostics;

public class IDebug
{	               
	#region LOGS
	
	[Conditional("ENABLE_LOGS")]
	public static void Log(string strFormat, params object[] paramList) {}
	[Conditional("ENABLE_LOGS")]
	public static void LogError(string strFormat, params object[] paramList) {}
	[Conditional("ENABLE_LOGS")]
	public static void LogWarning(string strFormat, params object[] paramList) {}
	
	/// <summary>
	/// Without ENABLE_LOGS, calls to this method and their argument expressions are dropped at
	/// compile time.
	/// </summary>
	[Conditional("ENABLE_LOGS")]
	public static void log(string strText)
	{
		Debug.Log(strText);
	}
	
    [Conditional("ENABLE_LOGS")]
    public static void log(string strFormat, params object[] paramList)
    {
        // string.Format throws FormatException when strFormat refers to a placeholder index beyond
        // the supplied arguments.
        Debug.Log(string.Format(strFormat, paramList));
    }

    [Conditional("ENABLE_LOGS")]
    public static void warn(string strFormat, params object[] paramList)
    {
        Debug.LogWarning(string.Format(strFormat, paramList));
    }

    [Conditional("ENABLE_LOGS")]
    public static void error(string strFormat, params object[] paramList)
    {
        Debug.LogError(string.Format(strFormat, paramList));
    }
	
	/// <summary>
	/// With two Conditional attributes, a call is kept when either ENABLE_LOGS or UNITY_EDITOR is
	/// defined.
	/// </summary>
	[Conditional("ENABLE_LOGS")]
	[Conditional("UNITY_EDITOR")]
	public static void assert(bool bCondition)
	{
	}
	
	[Conditional("ENABLE_LOGS")]
	[Conditional("UNITY_EDITOR")]
	public static void assert(bool bCondition, string strAssetString)
	{
	}
	
	[Conditional("UNITY_EDITOR")]
	[Conditional("ENABLE_LOGS")]
	public static void assert(bool bCondition, string strAssetString, bool bPauseOnFail)
	{
		if (!bCondition)
		{
			// Only a false condition logs, and it logs as an error.
			Debug.LogError("assert failed! " + strAssetString);
			 
			// Debug.Break pauses play in the editor, so a failed check stops play at this point.
			if (bPauseOnFail)
				Debug.Break();
		}
	}	
	#endregion
}
