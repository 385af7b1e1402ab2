/*
 * Keeps one shared instance, created on the first getInstance request and reused after that. Each
 * method hands the inherited call an operation name along with its own string arguments in order.
 * Nothing is returned, and nothing is stored besides the instance.
 */
using UnityEngine;


namespace P31RestKit.Internal
{
	public class UIViewManager : AndroidInvoke
	{
		private static UIViewManager _instance;

		public static UIViewManager getInstance()
		{
			if (_instance == null)
			{
				_instance = new UIViewManager();
			}
			return _instance;
		}


		public void initIDMSDK(string appID)
		{
			call("initIDMSDK", appID);
		}

		public void showDialog(string titleStr, string defaultlStr, string message)
		{
			call("showDialog", titleStr, defaultlStr, message);
		}

        public void showUserCenterWithSingle()
        {
            call("showUserCenterWithSingle");
        }
	}
}
