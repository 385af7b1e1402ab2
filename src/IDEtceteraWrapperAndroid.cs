/*
 * Android backend for the platform-neutral wrapper: it forwards alerts, progress dialogs, email,
 * sharing, gallery saves and notifications to the Prime31 Etcetera plugin, and reads locale data
 * from the current Activity through JNI. Shared static state ties calls together. The
 * alert-delegate field links AddAlertDelegate to the cancel handler. The "ShareImgPath" preference
 * links sharing to the cleanup that deletes the shared file. The notification-ID list, saved as
 * JSON in PlayerPrefs, links scheduling to cancelling across launches.
 */
using System.Collections.Generic;

using UnityEngine;

public class IDEtceteraWrapperAndroid
{
	#region Members
	/// <summary>
	/// IDs returned by the plugin for each scheduled notification, kept in step with the JSON copy
	/// saved under NOTIFICATIONS_ID.
	/// </summary>
	private static List<int> m_vNotificationsID = new List<int>();
	private static string NOTIFICATIONS_ID = "NotificationsID";
	#endregion

	#region Methods
	/// <summary>
	/// Runs once before the first static member is used and restores IDs saved by an earlier
	/// launch; if the stored JSON does not decode, the list stays empty and an error is logged.
	/// </summary>
	static IDEtceteraWrapperAndroid()
	{
		if( PlayerPrefs.HasKey( NOTIFICATIONS_ID ) )
		{
			List<int> vNotificationsID = Prime31.Json.decode<List<int>>( PlayerPrefs.GetString( NOTIFICATIONS_ID ), null );
			if( vNotificationsID != null )
			{
				m_vNotificationsID = vNotificationsID;
			}
			else
			{
				Debug.LogError( "Error Parsing JSON NotificationsID" );
			}
		}
	}

	public static void ShowAlertWithTitleMessageAndButtons( string title, string message, string[] buttons )
	{
		// The array needs at least one entry: one entry gives a single-button alert, otherwise
		// only the first two are used and any further titles are not shown.
		if ( 1 == buttons.Length )
		{
			Prime31.EtceteraAndroid.showAlert( title, message, buttons[0] );
		}
		else
		{
			Prime31.EtceteraAndroid.showAlert( title, message, buttons[0], buttons[1] );
		}
	}


	/// <summary>
	/// The most recently added alert delegate, kept so the cancel handler can call it; only one is
	/// held at a time.
	/// </summary>
	private static System.Action<string> m_pAlertDelegate;
	public static void AddAlertDelegate( System.Action<string> delegateFunction )
	{
		// Removing before adding keeps the delegate subscribed once, even if AddAlertDelegate is
		// called repeatedly with it.
		Prime31.EtceteraAndroidManager.alertButtonClickedEvent -= delegateFunction;
		Prime31.EtceteraAndroidManager.alertButtonClickedEvent += delegateFunction;
		m_pAlertDelegate = delegateFunction;

		Prime31.EtceteraAndroidManager.alertCancelledEvent -= EvAlertCancelled;
		Prime31.EtceteraAndroidManager.alertCancelledEvent += EvAlertCancelled;
	}


	public static void RemoveAlertDelegate( System.Action<string> delegateFunction )
	{
		Prime31.EtceteraAndroidManager.alertButtonClickedEvent -= delegateFunction;
		Prime31.EtceteraAndroidManager.alertCancelledEvent -= EvAlertCancelled;
		m_pAlertDelegate = null;
	}


	/// <summary>
	/// Reports a cancelled alert to the stored delegate as a button click with an empty title, and
	/// unsubscribes both handlers so one alert gets one answer.
	/// </summary>
	private static void EvAlertCancelled()
	{
		if ( null != m_pAlertDelegate )
		{
			Prime31.EtceteraAndroidManager.alertButtonClickedEvent -= m_pAlertDelegate;
			Prime31.EtceteraAndroidManager.alertCancelledEvent -= EvAlertCancelled;

			// The field is cleared before the call so a delegate that registers again from inside
			// its callback is not wiped afterwards.
			System.Action<string> pDelegateCopy = m_pAlertDelegate;
			m_pAlertDelegate = null;
			pDelegateCopy( string.Empty );
		}
	}


	public static void SaveImageToPhotoAlbum( string strFilePath, string strFileName, string strAlbumName )
	{
		Prime31.EtceteraAndroid.saveImageToGallery( strFilePath, strAlbumName );
	}
	#region AskReview
	public static bool IsAppInNotificationCenter()
	{
		return false;
	}

	public static void AskForReview( int nLaunchAppCount, float fHoursUntilFirstPrompt, float fHoursBetweenPrompts, string strTitle, string strMessage, string striTunesAppId, bool bIsAmazonAppStore )
	{
		Prime31.EtceteraAndroid.askForReview( nLaunchAppCount, (int)fHoursUntilFirstPrompt, (int)fHoursBetweenPrompts, strTitle, strMessage, bIsAmazonAppStore );
	}

	public static void AskForReview( string strTitle, string strMessage, string striTunesAppId, bool bIsAmazonAppStore )
	{
	}
	#endregion
	#region ProgressViews
	public static void ShowActivityView( string strMessage, string strTitle = "" )
	{
		// The plugin takes the title first, so the wrapper's message-then-title order is swapped
		// here.
		Prime31.EtceteraAndroid.showProgressDialog( strTitle, strMessage );
	}

	public static void HideActivityView()
	{
		Prime31.EtceteraAndroid.hideProgressDialog();
	}
	#endregion
	#region Locale
	/// <summary>
	/// Reads the country of the current Android configuration locale through JNI, for example "US"
	/// for en_US; the using blocks release the Java references, and any failure is logged and
	/// returns an empty string.
	/// </summary>
	public static string GetCountryCode()
    {
        string sLocaleNow = string.Empty;
        try
        {
            using( AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer") )
            using( AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity") )
            using( AndroidJavaObject res = currentActivity.Call<AndroidJavaObject>("getResources") )
            using( AndroidJavaObject config = res.Call<AndroidJavaObject>("getConfiguration") )
            {
                using( AndroidJavaObject locale = config.Get<AndroidJavaObject>("locale") )
                {
                    sLocaleNow = locale.Call<string>("getCountry");
                }
            }
        }
        catch (System.Exception e)
        {
			sLocaleNow = string.Empty;
			Debug.LogError( "GetCountryCode -> Error = " + e.Message );
        }

        return sLocaleNow;
    }


    public static string GetLocale()
    {
        string sLocaleNow = string.Empty;
        try
        {
            using( AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer") )
            using( AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity") )
            using( AndroidJavaObject res = currentActivity.Call<AndroidJavaObject>("getResources") )
            using( AndroidJavaObject config = res.Call<AndroidJavaObject>("getConfiguration") )
            {
                using( AndroidJavaObject locale = config.Get<AndroidJavaObject>("locale") )
                {
                    // Java's Locale.toString gives forms like "en_US", which become "en-US".
                    sLocaleNow = locale.Call<string>("toString").Replace('_','-');
                }
            }
        }
        catch (System.Exception e)
        {
            sLocaleNow = string.Empty;
			Debug.LogError( "GetCountryCode -> Error = " + e.Message );
        }

        return sLocaleNow;
    }

	public static bool IsMetricSystem()
	{
		// Every code except "US" counts as metric, so an empty code from a failed lookup also
		// gives true.
		string strCountryCode = IDEtceteraWrapperAndroid.GetCountryCode();
		return ( "US" != strCountryCode );
	}
	#endregion
	#region Email
	public static void ShowEmailComposer( string toAddress, string subject, string text, bool isHTML )
	{
		Prime31.EtceteraAndroid.showEmailComposer( toAddress, subject, text, isHTML );
	}
	#endregion
	#region Share
	public static void ShareWithNativeShareIntent( string strText, string strSubject, string strChooserText, string strPathToImage = null )
	{
		Prime31.EtceteraAndroid.shareWithNativeShareIntent( strText, strSubject, strChooserText, strPathToImage );
	}


	/// <summary>
	/// Encodes the texture to PNG, writes it to persistentDataPath/strFileName, replacing any file
	/// already there, and shares that file; any failure in encoding, writing or sharing is logged
	/// and shown as an error alert.
	/// </summary>
	public static void ShareImage( string strFileName, Texture2D coTexture2D, string strAlbumName, 
									string strTitle, string strSubject, string strText, 
									System.Action actionCanceled, System.Action<string> actionCompleted )
	{
		try
		{
			byte[] btPng = coTexture2D.EncodeToPNG();
			string strPath = Application.persistentDataPath + "/" + strFileName;

			System.IO.FileStream file = new System.IO.FileStream( strPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite );
			file.Write( btPng, 0, btPng.Length );
			file.Close();

			// With an Action in the sixth position, this call binds to the private seven-argument
			// overload, not the public one that takes strLink.
			ShareImage( strPath, strAlbumName, strTitle, strSubject, strText, actionCanceled, actionCompleted  );
		}
		catch ( System.Exception e )
		{
			Debug.LogError( e );
			ShowAlertWithTitleMessageAndButtons("Error!", "Could not save picture!", new string[]{ "OK" });
		}
	}


	public static void ShareScreenshot( string strFileName, string strAlbumName, string strTitle, string strSubject, string strText,
											System.Action actionCanceled = null, System.Action<string> actionCompleted = null )
	{
		try
		{
			// On mobile, Unity writes a screenshot given a relative file name under
			// persistentDataPath, which is the path built below.
			Application.CaptureScreenshot( strFileName );
			string strPath = Application.persistentDataPath + "/" + strFileName;

			ShareImage( strPath, strAlbumName, strTitle, strSubject, strText, actionCanceled, actionCompleted  );
		}
		catch ( System.Exception e )
		{
			Debug.LogError( e );

			ShowAlertWithTitleMessageAndButtons("Error!", "Could not save picture!", new string[]{ "OK" });
		}
	}


	/// <summary>
	/// Remembers the file path under "ShareImgPath" so EvShareCompleted can delete it, then opens
	/// the native share chooser with strTitle as its chooser text.
	/// </summary>
	private static void ShareImage( string strPath, string strAlbumName, string strTitle, string strSubject, string strText,
									System.Action actionCanceled = null, System.Action<string> actionCompleted = null )
	{
		try
		{
			PlayerPrefsWrapper.SetString( "ShareImgPath", strPath );
			Prime31.EtceteraAndroid.shareWithNativeShareIntent(
				strText,
				strSubject,
				strTitle,
				strPath
				);			
		}
		catch ( System.Exception e )
		{
			Debug.LogError( e );
			ShowAlertWithTitleMessageAndButtons("Error!", "Could not save picture!", new string[]{ "OK" });
		}
	}


	public static void ShareImage( string strPath, string strAlbumName, string strTitle, string strSubject, string strText, string strLink,
									System.Action actionCanceled = null, System.Action<string> actionCompleted = null )
	{
		try
		{
			PlayerPrefsWrapper.SetString( "ShareImgPath", strPath );
			Prime31.EtceteraAndroid.shareWithNativeShareIntent(
				strText,
				strSubject,
				strTitle,
				strPath
				);
		}
		catch ( System.Exception e )
		{
			Debug.LogError( e );
			ShowAlertWithTitleMessageAndButtons("Error!", "Could not save picture!", new string[]{ "OK" });
		}
	}



	/// <summary>
	/// A cancelled share goes through the same cleanup as a completed one, so the shared file is
	/// removed either way.
	/// </summary>
	private static void EvShareCanceled()
	{
		EvShareCompleted( "Canceled" );
	}


	/// <summary>
	/// Deletes the file whose path ShareImage stored; an empty stored path skips deletion, and a
	/// failed delete is logged rather than thrown.
	/// </summary>
	private static void EvShareCompleted( string strType )
	{
		string strPath = PlayerPrefsWrapper.GetString( "ShareImgPath", string.Empty );
		if( string.Empty != strPath )
		{
			try
			{
				System.IO.File.Delete( strPath );
			}
			catch( System.Exception e )
			{
				Debug.LogError( "EvShareCompleted: Nie udalo sie usunac pliku " + strPath + "\n" + e.Message );
			}
		}
	}
	#endregion
	#region Notifications
	/// <summary>
	/// Builds the plugin's notification configuration, with bSilent turning off both vibration and
	/// sound, then records the returned ID and saves the whole list as JSON so
	/// CancelAllNotifications can still reach it after a restart.
	/// </summary>
	public static void ScheduleNotification( int nSceondsFromNow, string strTitle, string strSubtitle, string strTickerText, string strExtraData, bool bSilent )
	{
		Prime31.AndroidNotificationConfiguration nc = new Prime31.AndroidNotificationConfiguration( nSceondsFromNow, strTitle, strSubtitle, strTickerText );
		nc.groupKey = "SKY_FORCE";
		nc.smallIcon = "small_icon";
		nc.color = 0x00805D00;
		nc.vibrate = !bSilent;
		nc.sound = !bSilent;
		nc.largeIcon = "large_icon";
		nc.extraData = strExtraData;
		nc.build();

		m_vNotificationsID.Add( Prime31.EtceteraAndroid.scheduleNotification( nc  ) );
		PlayerPrefs.SetString( NOTIFICATIONS_ID, Prime31.Json.encode( m_vNotificationsID ) );
	}

	/// <summary>
	/// Cancels each recorded ID one by one, then asks the plugin to cancel all; the list is cleared
	/// in memory only, so the saved JSON keeps the old IDs until the next ScheduleNotification
	/// rewrites it.
	/// </summary>
	public static void CancelAllNotifications()
	{
		for( int nNotification = 0; nNotification < m_vNotificationsID.Count; ++nNotification )
		{
			Prime31.EtceteraAndroid.cancelNotification( m_vNotificationsID[ nNotification ] );
		}
		m_vNotificationsID.Clear();

		Prime31.EtceteraAndroid.cancelAllNotifications();
	}

	public static void CheckNotifications()
	{
	    Prime31.EtceteraAndroid.checkForNotifications();
	}
	#endregion
	#endregion
}
