/*
 * A gift button that shows one of five states: counting down, gift collectable (with separate
 * visuals when ads were removed), no internet, no advert loaded, or waiting for server time.
 * RefreshStatus chooses the state. It reruns on resume, on gift, internet, ad-load and purchase
 * events, and from timed coroutines. Each Set method toggles every state object and sets both the
 * base Enabled property and this component's enabled flag, which gates Update.
 */
using UnityEngine;
using System.Collections;

public class ButtonMobileIAPCollectGift : TButtonSFR
{

	[Header("Btn Collect Gift")]
	public TextMesh _TextTimeOn;
	public TextMesh _TextTimeOff;
	public GameObject _StateCountingOn;
	public GameObject _StateCountingOff;
	public GameObject _StateCollectOn;
	public GameObject _StateCollectOnNoAds;
	public GameObject _StateCollectOff;
	public GameObject _StateCollectOffNoAds;
	public GameObject _StateNoInternetOn;
	public GameObject _StateNoInternetOff;
	public GameObject _StateNoAdsOn;
	public GameObject _StateNoAdsOff;
	public GameObject _StateDownloadingTimeOn;
	public GameObject _StateDownloadingTimeOff;

	public GameObject _Description;

	[Header("Sfx Collect Gift")]
	public AudioClip _SfxCollectGift;
	public AudioClip _SfxGiftNotAvailable;

	[Header("Description")]
	public TextMesh _TextDescription;
	public string _LID_IAPBoughtDescription = "ID_SHOPGIFT_DESC_IAP";

	/// <summary>
	/// Handle of the delayed refresh started after an internet change, kept so that a finished ad
	/// load can cancel it.
	/// </summary>
	private Coroutine m_coDelayedRefresh;

	protected override void		Awake()
	{
		base.Awake();

		_AudioSource = DialogManager.singleton._DefaultAudioSource;

		// Static event subscriptions keep this object referenced until OnDestroy removes each one,
		// so every handler added here needs a matching removal there.
		GiftsManager.EventGiftAvailable += EvGiftAvailable;
		GiftsManager.EventGiftConsumed += EvGiftConsumed;
		GiftsManager.EventGiftReadyToCollect += EvGiftReadyToCollect;
		GiftsManager.EventDowloadedTimeFromSerwer += EvDowloadedTimeFromSerwer;
		SystemManager.EventEndRefreshingInternetConnection += EvInternetConnectionChanged;

		DialogUpgradeShop.EventBtnIAPPressed += this.EvBtnIAPPressed;
		IDAdsAdapter.EventVideoDidLoad += EvVideoLoaded;
		BillingManager.EventRemoveAdsPurchased += EvBoughtIAPRemoveAds;

		RefreshStatus();
	}

	protected override void		OnDestroy()
	{
		GiftsManager.EventGiftAvailable -= EvGiftAvailable;
		GiftsManager.EventGiftConsumed -= EvGiftConsumed;
		GiftsManager.EventGiftReadyToCollect -= EvGiftReadyToCollect;
		GiftsManager.EventDowloadedTimeFromSerwer -= EvDowloadedTimeFromSerwer;
		SystemManager.EventEndRefreshingInternetConnection -= EvInternetConnectionChanged;

		DialogUpgradeShop.EventBtnIAPPressed -= this.EvBtnIAPPressed;
		IDAdsAdapter.EventVideoDidLoad -= EvVideoLoaded;
		BillingManager.EventRemoveAdsPurchased -= EvBoughtIAPRemoveAds;

		base.OnDestroy();
	}

	protected override void Start()
	{
		base.Start();

		// Relies on the localization singleton existing by this point, unlike RefreshStatus, which
		// checks first.
		if(BillingManager.IAPRemoveAds)
		{
			_TextDescription.text = LocalizationManager.singleton.GetText(_LID_IAPBoughtDescription);
		}
	}

	private void	Update()
	{
		// Update runs only while enabled, and only SetGiftConsumed turns that on, so the countdown
		// text refreshes every frame only in the counting state.
		_TextTimeOn.text = GiftsManager.singleton.GetFormatedTimeLeft();
		_TextTimeOff.text = GiftsManager.singleton.GetFormatedTimeLeft();
	}

	private void	OnApplicationPause(bool bPause)
	{
		// Resuming from pause rechecks everything, since time, connection or ad state may have
		// changed.
		if( false == bPause )
		{
			RefreshStatus();
		}
	}

	private IEnumerator		DelayedOnApplicationResume()
	{
		yield return null;
		yield return null;
		
		RefreshStatus();
	}

	public void		RefreshStatus()
	{
		// The checks run in order: no internet, then server time not yet downloaded, then no gift
		// available (counting state). Otherwise the gift is collectable when an advert is loaded
		// or ads were removed, and the button shows the no-ad state if neither holds.
		if( SystemManager.IsInternetConnection )
		{
			if( GiftsManager.singleton.DownloadedServerTime )
			{
				// Prepares the "AdsForPrize" placement when the gift is claimable; the same name
				// is checked below and polled later, so all three uses must match.
				if( IDAdsManager.singleton && GiftsManager.singleton.Unlocked && GiftsManager.singleton.IsGiftAvailable )
				{
					IDAdsManager.InitializeLocation( "AdsForPrize" );
				}

				if(GiftsManager.singleton.IsGiftAvailable)
				{
					// Always inform the player even if he has NoAds.
					if(IDAdsManager.IsAdvertAvailable( "AdsForPrize" ) || BillingManager.IAPRemoveAds)
					{
						SetGiftAvailable();
					}
					else
					{
						SetNoAdAvailable();
					}
				}
				else
				{
					SetGiftConsumed();
				}
			}
			else
			{
				SetDownloadingTime();
			}
		}
		else
		{
			SetNoInternetConnection();
		}

		// Rewrites the description for players who removed ads, guarded so it does not run before
		// localization exists.
		if(BillingManager.IAPRemoveAds && LocalizationManager.IsSingletonCreated)
		{
			_TextDescription.text = LocalizationManager.singleton.GetText(_LID_IAPBoughtDescription);
		}
	}

	void	SetGiftConsumed()
	{
		_TextTimeOn.text = GiftsManager.singleton.GetFormatedTimeLeft();
		_TextTimeOff.text = GiftsManager.singleton.GetFormatedTimeLeft();
		
		_StateCountingOn.SetActive(true);
		_StateCountingOff.SetActive(true);
		_StateCollectOn.SetActive(false);
		_StateCollectOnNoAds.SetActive(false);
		_StateCollectOff.SetActive(false);
		_StateCollectOffNoAds.SetActive(false);
		_StateNoInternetOn.SetActive(false);
		_StateNoInternetOff.SetActive(false);
		_StateNoAdsOn.SetActive(false);
		_StateNoAdsOff.SetActive(false);
		_StateDownloadingTimeOn.SetActive(false);
		_StateDownloadingTimeOff.SetActive(false);

		// Base Enabled is cleared while this component stays enabled, so Update keeps the
		// countdown text live.
		Enabled = false;
		enabled = true;
	}

	void	SetGiftAvailable()
	{
		_StateCountingOn.SetActive(false);
		_StateCountingOff.SetActive(false);
		
		// The ad-removed flag picks between the normal and no-ads collect visuals, so exactly one
		// of each pair shows.
		_StateCollectOn.SetActive(!BillingManager.IAPRemoveAds);
		_StateCollectOnNoAds.SetActive(BillingManager.IAPRemoveAds);
		_StateCollectOff.SetActive(!BillingManager.IAPRemoveAds);
		_StateCollectOffNoAds.SetActive(BillingManager.IAPRemoveAds);
		
		_StateNoInternetOn.SetActive(false);
		_StateNoInternetOff.SetActive(false);
		_StateNoAdsOn.SetActive(false);
		_StateNoAdsOff.SetActive(false);
		_StateDownloadingTimeOn.SetActive(false);
		_StateDownloadingTimeOff.SetActive(false);

		Enabled = true;
		enabled = false;
	}

	void	SetDownloadingTime()
	{
		_StateCountingOn.SetActive(false);
		_StateCountingOff.SetActive(false);
		
		_StateCollectOn.SetActive(false);
		_StateCollectOnNoAds.SetActive(false);
		_StateCollectOff.SetActive(false);
		_StateCollectOffNoAds.SetActive(false);
		
		_StateNoInternetOn.SetActive(false);
		_StateNoInternetOff.SetActive(false);
		_StateNoAdsOn.SetActive(false);
		_StateNoAdsOff.SetActive(false);
		_StateDownloadingTimeOn.SetActive(true);
		_StateDownloadingTimeOff.SetActive(true);

		Enabled = false;
		enabled = false;
	}
	
	void		EvGiftConsumed()
	{
		RefreshStatus();
	}
	
	void		EvGiftAvailable()
	{
		RefreshStatus();
	}
	
	void		EvGiftReadyToCollect()
	{
		RefreshStatus();
	}

	void	EvDowloadedTimeFromSerwer()
	{
		RefreshStatus();
	}

	void SetNoInternetConnection()
	{
		_StateCountingOn.SetActive(false);
		_StateCountingOff.SetActive(false);

		_StateCollectOn.SetActive(false);
		_StateCollectOnNoAds.SetActive(false);
		_StateCollectOff.SetActive(false);
		_StateCollectOffNoAds.SetActive(false);

		_StateNoInternetOn.SetActive(true);
		_StateNoInternetOff.SetActive(true);
		_StateNoAdsOn.SetActive(false);
		_StateNoAdsOff.SetActive(false);
		_StateDownloadingTimeOn.SetActive(false);
		_StateDownloadingTimeOff.SetActive(false);
		
		Enabled = false;
		enabled = false;

	}

	void SetNoAdAvailable()
	{
		_StateCountingOn.SetActive(false);
		_StateCountingOff.SetActive(false);
		
		_StateCollectOn.SetActive(false);
		_StateCollectOnNoAds.SetActive(false);
		_StateCollectOff.SetActive(false);
		_StateCollectOffNoAds.SetActive(false);
		
		_StateNoInternetOn.SetActive(false);
		_StateNoInternetOff.SetActive(false);
		_StateNoAdsOn.SetActive(true);
		_StateNoAdsOff.SetActive(true);
		_StateDownloadingTimeOn.SetActive(false);
		_StateDownloadingTimeOff.SetActive(false);
		
		Enabled = false;
		enabled = false;

		// Stops any pending delayed refresh or earlier poll so only one poll runs. Unity cannot
		// start a coroutine on an inactive object, hence the activeInHierarchy check.
		StopAllCoroutines();
		if( gameObject.activeInHierarchy )
		{
			StartCoroutine( DelayedRefreshStatusNoAdAvailable() );
		}
	}
	
	IEnumerator DelayedRefreshStatus()
	{
		// Waits two seconds after an internet change, then skips the refresh if the button is no
		// longer Visible.
		yield return new WaitForSeconds(2.0f);
		if( Visible )
			RefreshStatus();
	}

	IEnumerator DelayedRefreshStatusNoAdAvailable()
	{
		// Polls every two seconds with no limit, ending only when the ad becomes available, when
		// it is stopped, or when its object is deactivated.
		while( false == IDAdsManager.IsAdvertAvailable( "AdsForPrize" ) )
		{
			yield return new WaitForSeconds(2.0f);
		}
		if( Visible )
			RefreshStatus();
	}

	void EvInternetConnectionChanged( bool bEnabled )
	{
		// StopAllCoroutines also ends the no-ad poll, and the new handle is stored so that
		// EvVideoLoaded can cancel it.
		StopAllCoroutines();
		if( gameObject.activeInHierarchy )
		{
			m_coDelayedRefresh = StartCoroutine( DelayedRefreshStatus() );
		}
	}

	void EvBtnIAPPressed()
	{
		RefreshStatus();
	}
	
	void EvVideoLoaded( IDAdsAdapter coAdapter )
	{
		// An ad load refreshes at once, so the pending two-second refresh is dropped.
		if( m_coDelayedRefresh != null )
		{
			StopCoroutine( m_coDelayedRefresh );
			m_coDelayedRefresh = null;
		}

		RefreshStatus();
	}

	public void		PlaySfxCollectedGift()
	{
		_AudioSource.PlayOneShot( _SfxCollectGift );
	}
	
	public void		PlaySfxCollecGiftNotAvailable()
	{
		_AudioSource.PlayOneShot( _SfxGiftNotAvailable );
	}

	private void	EvBoughtIAPRemoveAds(bool bPurchased)
	{
		// Only the description changes here, and the no-ads collect visuals appear at the next
		// RefreshStatus.
		if(bPurchased)
		{
			_TextDescription.text = LocalizationManager.singleton.GetText(_LID_IAPBoughtDescription);
		}
	}
}
