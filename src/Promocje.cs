using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Promotions ("promocje"). The VIP: once a day a VIP waits to be rescued on one of the unlocked
/// stages, changing with the day; rescuing him ends it until the next day. The discount: a quest
/// reward puts every upgrade at half price for a day. Both are kept in secure prefs.
/// </summary>
public class Promocje : TSingleton<Promocje>
{
	private const string	PREF_VIP_COLLECTED_DAY		= "Promo_VipDay";
	private const string	PREF_DISCOUNT_ALL_END		= "Promo_DiscountAllEnd";
	private const double	DISCOUNT_ALL_HOURS			= 24.0;
	private const int		NUM_STAGES					= 9;

	//--------------------------------------------------
	// VIP
	public bool isVipAvailable()
	{
		return getVipStage() > 0 && PlayerPrefsWrapper.GetIntSecure(PREF_VIP_COLLECTED_DAY, -1) != Today;
	}

	// Number of today's VIP stage (1-based), 0 when no stage is unlocked
	public int getVipStage()
	{
		int nNumUnlocked = 0;
		for (int nStage = 1; nStage <= NUM_STAGES; ++nStage)
		{
			if (GameSettings.IsStageUnlocked(GameSettings.EStageType.NORMAL, nStage))
				++nNumUnlocked;
		}
		if (nNumUnlocked == 0)
			return 0;

		int nPick = Today % nNumUnlocked;
		for (int nStage = 1; nStage <= NUM_STAGES; ++nStage)
		{
			if (GameSettings.IsStageUnlocked(GameSettings.EStageType.NORMAL, nStage) && nPick-- == 0)
				return nStage;
		}
		return 0;
	}

	// The VIP was rescued: no other one today
	public void VIPCollected()
	{
		PlayerPrefsWrapper.SetIntSecure(PREF_VIP_COLLECTED_DAY, Today);
	}

	//--------------------------------------------------
	// Discounts
	// Every upgrade at half price; setting it starts a day of discount
	public bool DiscountAll
	{
		get { return NowSeconds < LoadDiscountAllEnd(); }
		set
		{
			double dEnd = value ? NowSeconds + DISCOUNT_ALL_HOURS * 3600.0 : 0.0;
			PlayerPrefsWrapper.SetStringSecure(PREF_DISCOUNT_ALL_END, dEnd.ToString("R", CultureInfo.InvariantCulture));
		}
	}

	public bool IsAnyDiscountAvailable
	{
		get { return DiscountAll; }
	}

	// The only discount the game grants covers every item
	public bool IsDiscountAvailable(string strItemName)
	{
		return DiscountAll;
	}

	//--------------------------------------------------
	private static int Today
	{
		get { return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalDays; }
	}

	private static double NowSeconds
	{
		get { return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; }
	}

	private static double LoadDiscountAllEnd()
	{
		double dEnd;
		string strValue = PlayerPrefsWrapper.GetStringSecure(PREF_DISCOUNT_ALL_END, string.Empty);
		if (double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dEnd))
			return dEnd;
		return 0.0;
	}
}
