// Stands in for the Prime31 Facebook plugin's manager (FacebookManager): the events through which
// a login answers.
using System;

namespace Prime31
{
	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;

		public static event Action<P31Error> loginFailedEvent;

		internal static void RaiseSessionOpened()
		{
			if (sessionOpenedEvent != null)
				sessionOpenedEvent();
		}

		internal static void RaiseLoginFailed(P31Error error)
		{
			if (loginFailedEvent != null)
				loginFailedEvent(error);
		}
	}
}
