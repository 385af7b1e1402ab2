// Stands in for the Google Analytics plugin (GoogleAnalytics): screens are logged.
using UnityEngine;

public class GoogleAnalytics
{
	static GoogleAnalytics s_Instance;

	public static GoogleAnalytics instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = new GoogleAnalytics();
			return s_Instance;
		}
	}

	public void LogScreen(string title)
	{
		Debug.Log("GoogleAnalytics: screen " + title);
	}
}
