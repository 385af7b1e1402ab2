using UnityEngine;

public static class IDEtceteraWrapper
{
	#region Defines
	public enum ESystemUnits
	{
		Unknown,
		Metric,
		Imperial
	}
	#endregion	

	#region Members
	private static ESystemUnits m_eSystemUnits = ESystemUnits.Unknown;
	#endregion

	#region Methods
	public static void ShowAlertWithTitleMessageAndButtons( string title, string message, string[] buttons )
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.ShowAlertWithTitleMessageAndButtons(title, message, buttons);
		#endif
	}


	public static void AddAlertDelegate( System.Action<string> delegateFunction )
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.AddAlertDelegate(delegateFunction);
		#endif
	}


	public static void RemoveAlertDelegate( System.Action<string> delegateFunction )
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.RemoveAlertDelegate(delegateFunction);
		#endif
	}


	public static void SaveImageToPhotoAlbum( string strFilePath, string strFileName, string strAlbumName )
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.SaveImageToPhotoAlbum(strFilePath, strFileName, strAlbumName);
		#endif
	}

	#region Notification Center
	public static bool IsAppInNotificationCenter()
	{
		#if UNITY_ANDROID
		return IDEtceteraWrapperAndroid.IsAppInNotificationCenter();
		#else
		return true;
		#endif
	}
	#endregion	
	#region AskForReview
	public static void AskForReview( int nLaunchAppCount, float fHoursUntilFirstPrompt, float fHoursBetweenPrompts, string strTitle, string strMessage, string striTunesAppId, bool bIsAmazonAppStore )
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.AskForReview( nLaunchAppCount, fHoursUntilFirstPrompt, fHoursBetweenPrompts, strTitle, strMessage, striTunesAppId, bIsAmazonAppStore );
		#endif
	}

	public static void AskForReview( string strTitle, string strMessage, string striTunesAppId, bool bIsAmazonAppStore )
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.AskForReview( strTitle, strMessage, striTunesAppId, bIsAmazonAppStore );
		#endif
	}
	#endregion	
	#region ProgressViews
	public static void ShowActivityView( string strMessage, string strTitle = "" )
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.ShowActivityView( strMessage, strTitle );
		#endif
	}

	public static void HideActivityView()
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.HideActivityView();
		#endif
	}
	#endregion
	#region Locale
	public static string GetCountryCode()
	{
		#if UNITY_ANDROID
		return IDEtceteraWrapperAndroid.GetCountryCode();
		#else
		return string.Empty;
		#endif
	}


	public static string GetLocale()
	{
		#if UNITY_ANDROID
		return IDEtceteraWrapperAndroid.GetLocale();
		#else
		return string.Empty;
		#endif
	}

	public static bool IsMetricSystem()
	{
		#if UNITY_ANDROID
		return IDEtceteraWrapperAndroid.IsMetricSystem();
		#else
		return true;
		#endif
	}
	#endregion
	#region Email
	public static void ShowEmailComposer( string toAddress, string subject, string text, bool isHTML )
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.ShowEmailComposer(toAddress, subject, text, isHTML);
		#endif
	}
	#endregion
	#region Share
	public static void ShareWithNativeShareIntent( string strText, string strSubject, string strChooserText, string strPathToImage = null )
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.ShareWithNativeShareIntent(strText, strSubject, strChooserText, strPathToImage);
		#endif
	}


	public static void ShareImage( string strFileName, Texture2D coTexture2D, string strAlbumName, 
									string strTitle, string strSubject, string strText, 
									System.Action actionCanceled, System.Action<string> actionCompleted )
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.ShareImage( strFileName, coTexture2D, strAlbumName, strTitle, strSubject, strText, actionCanceled, actionCompleted );
		#endif
	}


	public static void ShareImage( string strPath, string strAlbumName, string strTitle, string strSubject, string strText, string strLink,
									System.Action actionCanceled = null, System.Action<string> actionCompleted = null  )
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.ShareImage( strPath, strAlbumName, strTitle, strSubject, strText, strLink,  actionCanceled, actionCompleted );
		#endif
	}


	public static void ShareScreenshot( string strFileName, string strAlbumName, string strTitle, string strSubject, string strText, 
											System.Action actionCanceled = null, System.Action<string> actionCompleted = null )
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.ShareScreenshot( strFileName, strAlbumName, strTitle, strSubject, strText, actionCanceled, actionCompleted );
		#endif
	}
	#endregion
	#region SystemUnits
	public static ESystemUnits SystemUnits
	{
		get
		{
			if ( ESystemUnits.Unknown == m_eSystemUnits )
				m_eSystemUnits = IDEtceteraWrapper.IsMetricSystem() ? ESystemUnits.Metric : ESystemUnits.Imperial;

			return m_eSystemUnits;
		}
	}

	public static string SystemUnitsName
	{
		get{ return ( ESystemUnits.Imperial == SystemUnits ) ? "mi" : "km" ; }
	}

	public static float SystemUnitsMultiplier
	{
		get{ return ( ( ESystemUnits.Imperial == SystemUnits ) ? 0.6215f : 1.0f ) * 0.05f ; }
	}
	#endregion
	#region Notifications
	public static void ScheduleNotification( int nSceondsFromNow, string strTitle, string strSubtitle, string strAction, string strExtraData, bool bSilent = false)
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.ScheduleNotification( nSceondsFromNow, strTitle, strSubtitle, strAction, strExtraData, bSilent );
		#endif
	}

	public static void CancelAllNotifications()
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.CancelAllNotifications();
		#endif
	}

	public static void CheckNotifications()
	{
		#if UNITY_ANDROID
		IDEtceteraWrapperAndroid.CheckNotifications();
		#endif
	}
	#endregion
	#region Log
	[System.Diagnostics.Conditional( "DEBUG_ETCETERA" )]
	public static void Log( string strMessage )
	{
		Debug.Log( strMessage );
	}
	#endregion	
	#endregion
}
