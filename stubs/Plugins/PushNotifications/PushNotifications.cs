// Stands in for the push notification service (PushNotifications): registration and messages
// are logged.
using UnityEngine;

public class PushNotifications
{
	static PushNotifications s_Singleton;

	public static PushNotifications singleton
	{
		get
		{
			if (s_Singleton == null)
				s_Singleton = new PushNotifications();
			return s_Singleton;
		}
	}

	public void Register()
	{
		Debug.Log("PushNotifications: registered");
	}

	// A message to another player, by the key of its localized text.
	public void SendPushMessage(string playerId, string senderAlias, string locKey)
	{
		Debug.Log("PushNotifications: " + locKey + " from " + senderAlias + " to " + playerId);
	}
}
