/*
 * Runs the in-game shop screen: each time it is shown, InitDialog places the four product slots,
 * hides the slots of items already owned, fills prices from the in-app manager and updates the
 * special-offer text. Purchase buttons start a coroutine that blocks input briefly and then asks
 * the in-app manager to buy, and purchase events from BillingManager hide the matching slot. The
 * free gift goes through a screen fade, an optional ad and a reward step, using handlers on
 * FadeScreen and IDAdsManager that are removed as they fire and again on destroy. Leaving always
 * fades out and opens the upgrade shop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogMobileIAP : TDialog
{
	/// <summary>
	/// One shop entry that keeps two positions, the designed one and the one used when gifts are
	/// disabled, and swaps between them.
	/// </summary>
	[System.Serializable]
	public class IAPSlot
	{
		public Transform _Root;
		public TextMesh _TxtPrice;
		public GameObject _RootActive;
		public GameObject _RootNotActive;

		Vector3 m_vPosition;
		Vector3 m_vPositionNoGift;

		/// <summary>
		/// True shows the buyable version and false swaps in the not-active version; there is no
		/// getter, so callers track the state themselves.
		/// </summary>
		public bool Visible {
			set {
				_RootActive.SetActive( value );
				_RootNotActive.SetActive( !value );
			}
		}

		/// <summary>
		/// A null or empty price leaves the label with the text it already has, so a missing store
		/// price keeps the default.
		/// </summary>
		public string Price {
			set {
				if ( !string.IsNullOrEmpty( value ) )
					_TxtPrice.text = value;
			}
		}

		public Vector3 LocalPosition {
			get {
				return _Root.localPosition;
			}
			set {
				_Root.localPosition = value;
			}
		}

		/// <summary>
		/// Must run before RefreshPosition, because it captures the current local position as the
		/// with-gifts layout; calling it after the slot has moved would capture the wrong position.
		/// </summary>
		public void InitPosition( Vector3 vPositionNoGift )
		{
			m_vPosition = _Root.localPosition;
			m_vPositionNoGift = vPositionNoGift;
		}

		public void RefreshPosition( bool bGiftsEnabled )
		{
			_Root.localPosition = bGiftsEnabled ? m_vPosition : m_vPositionNoGift;
		}
	}

	[Header( "Slots" )]
	public IAPSlot _SlotAdsRemoval;
	public IAPSlot _SlotPlaneGenerator;
	public IAPSlot _Slot2X;
	public IAPSlot _SlotBuyStars;

	[Header( "Gift" )]
	public Transform _CollectGift;
	public ButtonMobileIAPCollectGift _BtnCollectGift;

	[Header( "Buttons" )]
	public TButtonSFR _BtnRestorePurchases;

	[Header( "Special Offer" )]
	public GameObject _SpecialOfferPreciousCargo;
	public TextMesh _SpecialOfferPreciousCargoMultiplier;

	[Header( "Precious Cargo" )]
	[LocalizationID]
	public string _PreciousCargoTextID;
	public LocalizationTextMesh _PreciousCargoText;
	public SOColor _ColorNumStars;

	[Header( "Panel Ads Thanks" )]
	public DialogInOut _PanelAdsThanks;
	public TextMesh _PanelAdsThanksNumStars;

	/// <summary>
	/// Base label text of the thanks panel, cached in Awake so each reward is appended to it rather
	/// than to the previous reward's number.
	/// </summary>
	[ArrayPrettyIndexer(1, "Stars Range")]
	string m_strPanelAdsThanksNumStars = string.Empty;

	// event
	public static event System.Action<int> EventVideoCompleted;
	public static event System.Action EventBtnBackFromIAPPressed;
	public static event System.Action EventBtnCollectGiftPPressed;

	// EVENTS

	public override void Awake()
	{
		base.Awake();

		// Every subscription here is removed in OnDestroy; a static event would otherwise keep a
		// reference to this dialog after it is destroyed and keep calling it.
		BillingManager.EventRemoveAdsPurchased			+= EvRemoveAdsPurchased;
		BillingManager.EventStarsMultiplierPurchased	+= EvStarsMultiplierPurchased;
		BillingManager.EventHangarUpgradePurchased		+= EvHangarUpgradePurchased;
		BillingManager.EventStarsPack1Purchased			+= EvStarsPack1Purchased;

		m_strPanelAdsThanksNumStars = _PanelAdsThanksNumStars.text;

		// propagate position of slot
		Vector3 vDistance = ( _SlotBuyStars.LocalPosition - _CollectGift.localPosition ) * 1f;
		Vector3 vPosition = _CollectGift.position;
		vPosition += new Vector3( 0, -4, 0 ) + vDistance * 0.5f;
		_SlotBuyStars.InitPosition( vPosition );

		vPosition += vDistance;
		_Slot2X.InitPosition( vPosition );

		vPosition += vDistance;
		_SlotAdsRemoval.InitPosition( vPosition );

		vPosition += vDistance;
		_SlotPlaneGenerator.InitPosition( vPosition );
	}

	public override void OnDestroy()
	{
		BillingManager.EventRemoveAdsPurchased			-= EvRemoveAdsPurchased;
		BillingManager.EventStarsMultiplierPurchased	-= EvStarsMultiplierPurchased;
		BillingManager.EventHangarUpgradePurchased		-= EvHangarUpgradePurchased;
		BillingManager.EventStarsPack1Purchased			-= EvStarsPack1Purchased;

		FadeScreen.EventEndShowing -= EvEndFadingToShowAd;
		FadeScreen.EventEndShowing -= EvEndFadingToUpgradeShop;
		IDAdsManager.EventVideoDidFinish -= EvVideoAdCompleted;

		base.OnDestroy();
	}

	protected override void Start()
	{
		base.Start();

		// Start hides the dialog at once; only ShowDialog brings it up and runs InitDialog.
		HideDialogNow();
	}

	protected override void ButtonPressed( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera )
	{
		// Buttons are matched by GameObject name, so renaming a button in the scene stops its
		// handler from running without any error.
		switch ( coDialogComponent.name )
		{
			case "BtnBack":
				EvBtnBackPressed();
				break;

			case "BtnBuyStars":
				EvBtnBuyStarsPressed();
				break;

			case "BtnBuy2X":
				EvBtnBuy2XPressed();
				break;

			case "BtnBuyAdsRemoval":
				EvBtnBuyAdsRemovalPressed();
				break;

			case "BtnBuyPlaneGenerator":
				EvBtnBuyPlaneGeneratorPressed();
				break;

			case "BtnRestorePurchases":
				EvBtnRestorePurchasesPressed();
				break;

			case "BtnCollectGift":
				EvBtnCollectGiftPressed();
				break;

			case "BtnAdsThanksForStars":
				EvBtnThanksForStarsPressed();
				break;
		}
	}

	// PRIVATE INTERFACE

	void InitDialog()
	{
		// With gifts on, the slots use their designed positions and the gift area is shown; with
		// gifts off, the slots move to the positions computed in Awake and the gift area is
		// hidden.
		bool bGiftsEnabled = SimpleConfigManager.Container.GiftsEnabled;

		_SlotBuyStars		.RefreshPosition( bGiftsEnabled );
		_Slot2X				.RefreshPosition( bGiftsEnabled );
		_SlotAdsRemoval		.RefreshPosition( bGiftsEnabled );
		_SlotPlaneGenerator	.RefreshPosition( bGiftsEnabled );
		_CollectGift.gameObject.SetActive( bGiftsEnabled );

		_PanelAdsThanks.SetVisible( false );

		// init the slots visible status
		_SlotAdsRemoval.Visible		= !BillingManager.IAPRemoveAds;
		// Items already owned show their not-active version, and the stars pack is always shown as
		// buyable.
		_SlotPlaneGenerator.Visible	= !BillingManager.IAPHangarUpgrade;
		_Slot2X.Visible				= !BillingManager.IAPStarsMultiplier;
		_SlotBuyStars.Visible		= true;

		// update prices if possible
		if ( IDInAppManager.IsSingletonCreated )
		{
			// These product IDs must match the ones the buy handlers pass to PurchaseProduct.
			_SlotAdsRemoval.Price		= IDInAppManager.singleton.GetInAppPrice( "removeads" ) ;
			_SlotPlaneGenerator.Price	= IDInAppManager.singleton.GetInAppPrice( "hangar.upgrade" ) ;
			_Slot2X.Price				= IDInAppManager.singleton.GetInAppPrice( "stars.multiplier" ) ;
			_SlotBuyStars.Price			= IDInAppManager.singleton.GetInAppPrice( "stars.pack1" ) ;
		}

		if ( _SpecialOfferPreciousCargo != null )
		{
			if ( IsSpecialOffer() )
			{
				_SpecialOfferPreciousCargo.SetActive( true );

				// With an offer, the badge shows the multiplier, such as x3, and the localized
				// text receives "3 x 5000" in the configured color; without one it receives
				// "5000". The localized string therefore needs a {0} placeholder.
				int nNumBought = GetSpecialOffer();
				string txtNum = nNumBought.ToString();
				_SpecialOfferPreciousCargoMultiplier.text = string.Format( "x{0}", nNumBought );
				_PreciousCargoText.Text = string.Format( TSingleton<LocalizationManager>.singleton.GetText(_PreciousCargoTextID), SetColor(_ColorNumStars._Color, string.Format("{0} x 5000", txtNum)) );
			}
			else
			{
				_SpecialOfferPreciousCargo.SetActive( false );
				string txtNum = "5000";
				_PreciousCargoText.Text = string.Format( TSingleton<LocalizationManager>.singleton.GetText(_PreciousCargoTextID), SetColor(_ColorNumStars._Color, txtNum) );
			}
		}

		_BtnCollectGift.RefreshStatus();
	}

	string SetColor( Color vColor, string strValue )
	{
		// Wraps the text in a rich-text color tag built from the RGBA hex string; opaque red, for
		// example, gives <color=#FF0000FF>.
		return string.Format( "<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGBA(vColor), strValue );
	}

	bool IsSpecialOffer()
	{
		// True when both config arrays are non-empty and any threshold is strictly below the total
		// number of bought upgrades. With thresholds {5,10,20} and 10 upgrades bought, only 5
		// qualifies.
		if ( SimpleConfigManager.Container._NumUpgradesForSpecialOffer.Length > 0 &&
			 SimpleConfigManager.Container._NumStarsMultiplierSpecialOffer.Length > 0 )
		{
			int nBought = TSingleton<UpgradeManager>.singleton.TotalNumBoughtUpgrades;
			for ( int k = SimpleConfigManager.Container._NumUpgradesForSpecialOffer.Length - 1; k >= 0; --k )
			{
				if ( SimpleConfigManager.Container._NumUpgradesForSpecialOffer[ k ] < nBought )
				{
					return true;
				}
			}
		}

		return false;
	}

	int GetSpecialOffer()
	{
		if ( SimpleConfigManager.Container._NumUpgradesForSpecialOffer.Length > 0 &&
			 SimpleConfigManager.Container._NumStarsMultiplierSpecialOffer.Length > 0 )
		{
			int nBought = TSingleton<UpgradeManager>.singleton.TotalNumBoughtUpgrades;
			// Scanning from the end finds the highest index whose threshold has been passed. That
			// index picks the multiplier and is clamped to the last entry when the multiplier
			// array is shorter. For example, thresholds {5,10,20}, multipliers {2,3} and 25
			// upgrades bought give index 2, which clamps to 1 and returns 3.
			for ( int k = SimpleConfigManager.Container._NumUpgradesForSpecialOffer.Length - 1; k >= 0; --k )
			{
				if ( SimpleConfigManager.Container._NumUpgradesForSpecialOffer[ k ] < nBought )
				{
					return SimpleConfigManager.Container._NumStarsMultiplierSpecialOffer[ Mathf.Clamp(k, 0, SimpleConfigManager.Container._NumStarsMultiplierSpecialOffer.Length-1) ];
				}
			}
		}

		// Returned when no threshold has been passed or either array is empty, the same cases in
		// which IsSpecialOffer is false.
		return 1;
	}


	// EVENTS

	void EvDialogSSMSkipToWatchAd()
	{
		ShowDialog();
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	public override void EvKeyESCPressed()
	{
		// ESC first takes the same path as the back button, then runs the base handling.
		EvBtnBackPressed();

		base.EvKeyESCPressed();
	}
	
	void EvBtnBackPressed()
	{
		// Removing the handler before adding it keeps exactly one subscription even if the button
		// is pressed again during the fade; the handler also removes itself once it runs.
		FadeScreen.EventEndShowing -= EvEndFadingToUpgradeShop;
		FadeScreen.EventEndShowing += EvEndFadingToUpgradeShop;
		TSingleton<FadeScreen>.singleton.Visible = true;

		if ( EventBtnBackFromIAPPressed != null )
			EventBtnBackFromIAPPressed();
	}

	void EvBtnThanksForStarsPressed()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToUpgradeShop;
		FadeScreen.EventEndShowing += EvEndFadingToUpgradeShop;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	void EvBtnCollectGiftPressed()
	{
		// The reward path starts only when a gift is ready; otherwise only a sound plays.
		if ( TSingleton<GiftsManager>.singleton.IsReadyToCollectGift )
		{
			// Both handlers are subscribed once; the fade handler removes itself when the fade
			// ends, and the video handler removes itself on an AdsForPrize result.
			IDAdsManager.EventVideoDidFinish	-= EvVideoAdCompleted;
			IDAdsManager.EventVideoDidFinish	+= EvVideoAdCompleted;
			FadeScreen.EventEndShowing			-= EvEndFadingToShowAd;
			FadeScreen.EventEndShowing			+= EvEndFadingToShowAd;

			TSingleton<FadeScreen>.singleton.Visible = true;

			_BtnCollectGift.PlaySfxCollectedGift();

			if ( EventBtnCollectGiftPPressed != null )
				EventBtnCollectGiftPPressed();
		}
		else
		{
			_BtnCollectGift.PlaySfxCollecGiftNotAvailable();
		}
	}

	void EvEndFadingToShowAd()
	{
		FadeScreen.EventEndShowing			-= EvEndFadingToShowAd;
		// When ads are removed or no ad is ready, the reward is granted at once, as if the video
		// had finished successfully.
		bool bIsAdAvail = IDAdsManager.IsAdvertAvailable("AdsForPrize");
		if (BillingManager.IAPRemoveAds || !bIsAdAvail)
		{
			EvVideoAdCompleted("AdsForPrize", true);
		}
		else
		{
            // The one-second wait comes after the fade has covered the screen and before the ad is
            // requested.
            StartCoroutine(DelayShowAd());
        }
	}

	IEnumerator DelayShowAd()
    {
        yield return new WaitForSeconds(1.0f);
        IDAdsManager.ShowAd("AdsForPrize");
    }

	void EvVideoAdCompleted( string strLocation, bool bSuccess )
	{
		// Completions from other ad locations are ignored; the handler is removed after an
		// AdsForPrize result, whether or not the video succeeded.
		if ( strLocation.Contains( "AdsForPrize" ) )
		{
			IDAdsManager.EventVideoDidFinish -= EvVideoAdCompleted;
			if ( bSuccess )
			{
				// consumo gift
				TSingleton<GiftsManager>.singleton.ConsumeGift();
				
				// do giveaway
				int r = TSingleton<GiftsManager>.singleton.GetStarsForAd();
				// The gift is consumed before the stars are added, and the thanks panel shows the
				// cached base label followed by the amount.
				SaveGame.CurrentNumCollectedStars += r;
				_PanelAdsThanksNumStars.text = m_strPanelAdsThanksNumStars + " " + r.ToString();
				_PanelAdsThanks.Visible = true;

				if ( EventVideoCompleted != null )
					EventVideoCompleted( r );

				// Both branches clear the fade, but only a success shows the thanks panel and
				// raises EventVideoCompleted.
				TSingleton<FadeScreen>.singleton.Visible = false;
			}
			else
			{
				TSingleton<FadeScreen>.singleton.Visible = false;
			}
		}
	}
	
	IEnumerator PurchaseProduct( string strProductId )
	{
		// Input is off for half a second, so further taps are ignored during that time. After
		// that, a missing connection shows an error alert instead of starting the purchase.
		GameInput.IsActive = false;
		yield return new WaitForSeconds( 0.5f );
		GameInput.IsActive = true;

		if (SystemManager.IsInternetConnection )
		{
			TSingleton<IDInAppManager>.singleton.PurchaseProduct( strProductId );
		}
		else
		{
			IDEtceteraWrapper.ShowAlertWithTitleMessageAndButtons( TSingleton<LocalizationManager>.singleton.GetText( "ID_ERROR" ),
																   TSingleton<LocalizationManager>.singleton.GetText( "ID_M_083" ),
																   new string[]{ "OK" } );
		}
	}
	
	IEnumerator RestorePurchases()
	{
		GameInput.IsActive = false;
		yield return new WaitForSeconds( 0.5f );
		GameInput.IsActive = true;

		TSingleton<IDInAppManager>.singleton.RestoreCompletedTransactions( false );
	}
	
	void EvBtnBuyStarsPressed()
	{
		StartCoroutine( PurchaseProduct( "stars.pack1" ) );
	}
	
	void EvBtnBuyPlaneGeneratorPressed()
	{
		StartCoroutine( PurchaseProduct( "hangar.upgrade" ) );
	}
	
	void EvBtnBuy2XPressed()
	{
		StartCoroutine( PurchaseProduct( "stars.multiplier" ) );
	}
	
	void EvBtnBuyAdsRemovalPressed()
	{
		StartCoroutine( PurchaseProduct( "removeads" ) );
	}
	
	void EvBtnRestorePurchasesPressed()
	{
		StartCoroutine( RestorePurchases() );
	}
	
	void EvEndFadingToUpgradeShop()
	{
		// Runs once the fade has covered the screen: it swaps to the upgrade shop, requests the
		// UpgradeShop ad, clears the fade and removes itself so it fires only once.
		HideDialog();
		TSingleton<DialogManager>.singleton.ShowDialog( "DialogUpgradeShop" );

		IDAdsManager.ShowAd("UpgradeShop");

		TSingleton<FadeScreen>.singleton.Visible = false;

		FadeScreen.EventEndShowing -= EvEndFadingToUpgradeShop;
	}

	/// <summary>
	/// Only a successful purchase hides the slot; after a failure the item stays buyable.
	/// </summary>
	void EvRemoveAdsPurchased( bool bPurchased )
	{
		if ( bPurchased )
			_SlotAdsRemoval.Visible = false;
	}
	
	void EvStarsMultiplierPurchased( bool bPurchased )
	{
		if ( bPurchased )
			_Slot2X.Visible = false;
	}
	
	void EvHangarUpgradePurchased( bool bPurchased )
	{
		if ( bPurchased )
			_SlotPlaneGenerator.Visible = false;
	}
	
	void EvStarsPack1Purchased( bool bPurchased, int nNumStars)
	{
		// Runs whether or not bPurchased is true, fading out and returning to the upgrade shop.
		FadeScreen.EventEndShowing -= EvEndFadingToUpgradeShop;
		FadeScreen.EventEndShowing += EvEndFadingToUpgradeShop;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	#region OVERRIDE_METHODS

	public override void ShowDialog()
	{
		base.ShowDialog();

		// InitDialog runs on every show, so slot states, prices and offer text reflect purchases
		// made since the last visit.
		InitDialog();

		// The AdsForPrize location is prepared only when the ads manager exists and the gift is
		// both unlocked and available.
		if (IDAdsManager.singleton != null &&
			TSingleton<GiftsManager>.singleton.Unlocked && 
			TSingleton<GiftsManager>.singleton.IsGiftAvailable)
		{
			IDAdsManager.InitializeLocation("AdsForPrize");
		}
	}

	#endregion // OVERRIDE_METHODS

	/// <summary>
	/// Calls to this method are removed at compile time unless the DEBUG_DIALOG_IAP symbol is
	/// defined.
	/// </summary>
	[System.Diagnostics.Conditional( "DEBUG_DIALOG_IAP" )]
	void Log( string strLog )
	{
		UnityEngine.Debug.Log( this.GetType().Name + strLog );
	}
}
