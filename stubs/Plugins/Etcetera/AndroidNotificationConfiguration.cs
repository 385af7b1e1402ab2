// Stands in for the Prime31 Etcetera plugin's local notification settings
// (AndroidNotificationConfiguration).

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		internal int m_nSecondsFromNow;
		internal string m_strTitle;
		internal string m_strSubtitle;
		internal string m_strTickerText;

		public string groupKey;
		public string smallIcon;
		public string largeIcon;
		public string extraData;
		public int color;
		public bool vibrate;
		public bool sound;

		public AndroidNotificationConfiguration(int secondsFromNow, string title, string subtitle, string tickerText)
		{
			m_nSecondsFromNow = secondsFromNow;
			m_strTitle = title;
			m_strSubtitle = subtitle;
			m_strTickerText = tickerText;
		}

		// Ends the settings; nothing is left to check.
		public AndroidNotificationConfiguration build()
		{
			return this;
		}
	}
}
