/*
 * Drives the button's new-item indication from static gift, ad-video and dialog events and by
 * polling the gift manager. Handlers added in Awake are removed in OnDestroy. The CheckGiftIsReady
 * coroutine is restarted on show, on app resume and when a gift becomes available. It keeps
 * re-reading IsReadyToCollectGift until the indication is on. Hiding the button, pressing it or
 * the upgrade-shop close event stop it.
 */
using UnityEngine;
using System.Collections;

public class ButtonMobileToDialogIAP : TButtonSFR {

	protected override void Awake() {
		base.Awake();

		// These events are static and outlive this object, so every handler added here has a
		// matching removal in OnDestroy.
		GiftsManager.EventGiftAvailable += EvGiftAvailable;
		GiftsManager.EventGiftConsumed += EvGiftConsumed;
		GiftsManager.EventGiftReadyToCollect += EvGiftReadyToCollect;

		IDAdsAdapter.EventVideoDidLoad += EvVideoLoaded;

		DialogUpgradeShop.EventNotEnaughtStars += EvBtnBuyUpgtradePressed;
		DialogMobileIAP.EventBtnBackFromIAPPressed += EvBtnBackFromDialogIAP;

		DialogUpgradeShop.EventBtnClosePressed += EvBtnBackToSelectStagePressed;
	}

	protected override void OnDestroy() {
		GiftsManager.EventGiftAvailable -= EvGiftAvailable;
		GiftsManager.EventGiftConsumed -= EvGiftConsumed;
		GiftsManager.EventGiftReadyToCollect -= EvGiftReadyToCollect;

		IDAdsAdapter.EventVideoDidLoad -= EvVideoLoaded;

		DialogUpgradeShop.EventNotEnaughtStars -= EvBtnBuyUpgtradePressed;
		DialogMobileIAP.EventBtnBackFromIAPPressed -= EvBtnBackFromDialogIAP;

		DialogUpgradeShop.EventBtnClosePressed -= EvBtnBackToSelectStagePressed;

		base.OnDestroy();
	}

	protected override void Start() {
		base.Start();
		// A gift that became available before this object subscribed raised no event here, so the
		// handler is run once by hand.
		if(GiftsManager.singleton.IsGiftAvailable) {
			EvGiftAvailable();
		}
	}
	
	public override bool Visible {
		get {
			return base.Visible;
		}
		set {
			base.Visible = value;
			// Showing the button clears the indication and restarts polling, so it reflects the
			// current gift state; hiding only stops polling.
			if(value) {
				StopAllCoroutines();
				this.EnableNewItemIndication(false);
				StartCoroutine(CheckGiftIsReady());
			}
			else {
				StopAllCoroutines();
			}
		}
	}

	void EvVideoLoaded(IDAdsAdapter coAdapter) {
		this.EnableNewItemIndication(GiftsManager.singleton.IsReadyToCollectGift);
	}

	void EvGiftConsumed() {
		this.EnableNewItemIndication(false);
	}
	
	void EvGiftAvailable() {
		this.EnableNewItemIndication(GiftsManager.singleton.IsReadyToCollectGift);
		
		// Coroutines can only start on an active object; when inactive, only the indication is
		// updated.
		if(this.gameObject.activeInHierarchy) {
			StopAllCoroutines();
			StartCoroutine(CheckGiftIsReady());
		}
	}
	
	void EvGiftReadyToCollect() {
		this.EnableNewItemIndication(true);
	}

	void EvBtnBuyUpgtradePressed() {
		// We need to highight this button, for the player to go there and buy
		this.EnableFxOnTouchDown(true, false);
	}

	void EvBtnBackFromDialogIAP() {
		this.EnableNewItemIndication(GiftsManager.singleton.IsReadyToCollectGift);
	}

	void OnApplicationPause(bool bPause) {
		// Only a resume on an active object restarts polling; pausing itself changes nothing.
		if(bPause == false && this.gameObject.activeInHierarchy) {
			StopAllCoroutines();
			this.EnableNewItemIndication(false);
			StartCoroutine(CheckGiftIsReady());
		}
	}
	
	private IEnumerator CheckGiftIsReady() {
		// Polls every two seconds and ends once the indication is visible, so this loop never
		// turns a shown indication off.
		while(this.IsNewItemIndicationVisible == false) {
			this.EnableNewItemIndication(GiftsManager.singleton.IsReadyToCollectGift);
			yield return new WaitForSeconds(2f);
		}
	}
	
	public override void EvPerformAction(int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction) {
		base.EvPerformAction(nID, vPos, coCamera, performAction);

		StopAllCoroutines();
	}
	
	void EvBtnBackToSelectStagePressed() {
		StopAllCoroutines();
	}
}
