// Stands in for the Google Mobile Ads plugin's client types (GoogleMobileAds.Common listener and
// client interfaces, GoogleMobileAds.Android clients) that src's client factory names. The clients
// hold their listener and show nothing.

namespace GoogleMobileAds.Common
{
	public interface IAdListener
	{
	}

	public interface IGoogleMobileAdsBannerClient
	{
	}

	public interface IGoogleMobileAdsInterstitialClient
	{
	}
}

namespace GoogleMobileAds.Android
{
	using GoogleMobileAds.Common;

	public class AndroidBannerClient : IGoogleMobileAdsBannerClient
	{
		IAdListener m_Listener;

		public AndroidBannerClient(IAdListener listener)
		{
			m_Listener = listener;
		}
	}

	public class AndroidInterstitialClient : IGoogleMobileAdsInterstitialClient
	{
		IAdListener m_Listener;

		public AndroidInterstitialClient(IAdListener listener)
		{
			m_Listener = listener;
		}
	}
}
