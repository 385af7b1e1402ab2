// Stands in for the Prime31 Etcetera plugin's Android manager (EtceteraAndroidManager): the events
// through which alerts and permission requests answer.
using System;

namespace Prime31
{
	public class EtceteraAndroidManager : AbstractManager
	{
		// The answer to a permission request: per permission, whether it was granted.
		public class PermissionsResult
		{
			public int requestCode;
			public string[] permissions;
			public bool[] grantResults;
		}

		// Title of the button pressed.
		public static event Action<string> alertButtonClickedEvent;

		public static event Action alertCancelledEvent;

		public static event Action<PermissionsResult> onRequestPermissionsResultEvent;

		internal static void RaiseAlertButtonClicked(string button)
		{
			if (alertButtonClickedEvent != null)
				alertButtonClickedEvent(button);
		}

		internal static void RaisePermissionsResult(PermissionsResult result)
		{
			if (onRequestPermissionsResultEvent != null)
				onRequestPermissionsResultEvent(result);
		}
	}
}
