// Stands in for the Prime31 Etcetera plugin for Android (EtceteraAndroid): native alerts, toasts,
// dialogs, sharing, notifications, permissions and the review prompt. An alert answers with its first
// button on the next frame, permissions are granted, other calls are logged.
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		static int s_nLastNotificationId;

		public static void setAlertDialogTheme(int theme)
		{
			Log("alert dialog theme " + theme);
		}

		public static void enableImmersiveMode(bool shouldEnable)
		{
			Log("immersive mode " + shouldEnable);
		}

		public static void showAlert(string title, string message, string positiveButton)
		{
			Log("alert \"" + title + "\": " + message + " [" + positiveButton + "]");
			AnswerAlert(positiveButton);
		}

		public static void showAlert(string title, string message, string positiveButton, string negativeButton)
		{
			Log("alert \"" + title + "\": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
			AnswerAlert(positiveButton);
		}

		// The player presses the first button on the next frame.
		static void AnswerAlert(string button)
		{
			PluginFrame.Post(() => EtceteraAndroidManager.RaiseAlertButtonClicked(button));
		}

		// The store's review prompt; the plugin itself counts launches and hours before it shows.
		public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
		{
			Log("review prompt \"" + title + "\": " + message + " (after " + launchesUntilPrompt + " launches, " + hoursUntilFirstPrompt + " h, then every " + hoursBetweenPrompts + " h)");
		}

		public static void showToast(string text, bool useShortDuration)
		{
			Log("toast: " + text);
		}

		public static void showProgressDialog(string title, string message)
		{
			Log("progress dialog \"" + title + "\": " + message);
		}

		public static void hideProgressDialog()
		{
			Log("progress dialog hidden");
		}

		public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
		{
			Log("email to " + toAddress + ": " + subject);
		}

		public static void shareWithNativeShareIntent(string text, string subject, string chooserText, string pathToImage)
		{
			Log("share \"" + subject + "\": " + text + (pathToImage != null ? " (" + pathToImage + ")" : ""));
		}

		public static void saveImageToGallery(string pathToPhoto, string title)
		{
			Log("image saved to gallery: " + pathToPhoto + " (" + title + ")");
		}

		// Gives each scheduled notification a new id.
		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			s_nLastNotificationId++;
			Log("notification " + s_nLastNotificationId + " in " + config.m_nSecondsFromNow + " s: " + config.m_strTitle);
			return s_nLastNotificationId;
		}

		public static void cancelNotification(int notificationId)
		{
			Log("notification " + notificationId + " cancelled");
		}

		public static void cancelAllNotifications()
		{
			Log("all notifications cancelled");
		}

		public static void checkForNotifications()
		{
			Log("check for notifications");
		}

		// Every permission is granted.
		public static bool checkSelfPermission(string permission)
		{
			return true;
		}

		public static bool shouldShowRequestPermissionRationale(string permission)
		{
			return false;
		}

		// Answers on the next frame: all asked permissions granted.
		public static void requestPermissions(string[] permissions, int requestCode)
		{
			Log("permissions asked: " + string.Join(", ", permissions));
			EtceteraAndroidManager.PermissionsResult result = new EtceteraAndroidManager.PermissionsResult();
			result.requestCode = requestCode;
			result.permissions = (string[])permissions.Clone();
			result.grantResults = new bool[permissions.Length];
			for (int i = 0; i < result.grantResults.Length; i++)
				result.grantResults[i] = true;
			PluginFrame.Post(() => EtceteraAndroidManager.RaisePermissionsResult(result));
		}

		static void Log(string text)
		{
			Debug.Log("EtceteraAndroid: " + text);
		}
	}
}
