/*
 * Dialog asking the player to allow push notifications. Pressing yes stores the choice in player
 * prefs, blocks game input for _DelayRegisterToPush seconds and then hides the dialog;
 * registration itself happens only in EvEndHiding, once the hide has finished. Pressing no just
 * hides the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class PanelMobileSSRegisterToPush : TDialog {

	public float _DelayRegisterToPush = 2.0f;
	public float _DelayToShowPanel = 1.5f;
	public static event System.Action EventButtonRegisterToPushPressed;


	private bool m_bRegisterToPush;
	private IEnumerator m_Couroutine;

	// Use this for initialization
	public override void Awake() {
		base.Awake();
	}

	public override void OnDestroy() {
		DialogMobileGameCenter.EventButtonRegisterToPushPressed -= EvButtonRegisterToPushPressed;

		// The coroutine is stopped through CoroutineManager only while that singleton still
		// exists, since it may already be gone during teardown.
		if(m_Couroutine != null) {
			if(TSingleton<CoroutineManager>.IsSingletonCreated) {
				TSingleton<CoroutineManager>.singleton.StopChildCoroutine(m_Couroutine);
			}
			m_Couroutine = null;
		}
		base.OnDestroy();
	}

	protected override void Start() {
		base.Start();

		// Listens for the game-center dialog's push button only while no choice is stored and
		// fewer than five gifts have been consumed; the dialog starts hidden either way.
		if (!PlayerPrefsWrapper.HasKey("PushAllowed") && TSingleton<GiftsManager>.singleton.NumConsumedGifts < 5) {
			DialogMobileGameCenter.EventButtonRegisterToPushPressed += EvButtonRegisterToPushPressed;
		}

		HideDialogNow();
	}
	public IEnumerator DelayedShowDialog(float fDelay) {
		yield return new WaitForSeconds(fDelay);

		// Input is turned back on before the dialog appears.
		GameInput.IsActive	= true;
		ShowDialog();
		m_Couroutine = null;
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera) {
		switch(coDialogComponent.name) {
			case "BtnNotificationNo":
				EvBtnNotificationNoPressed();
				break;
			case "BtnNotificationYes":
				EvBtnNotificationYesPressed();
				break;
		}
	}

	private void EvBtnNotificationYesPressed() {
		PlayerPrefsWrapper.SetInt("PushAllowed",1);
		m_bRegisterToPush = true;
		StartCoroutine(DelayedRegisterToNothifications());

	}

	private void EvBtnNotificationNoPressed() {
		m_bRegisterToPush = false;
		HideDialog();
	}

	
	private IEnumerator DelayedRegisterToNothifications() {
		GameInput.IsActive	= false;
		yield return new WaitForSeconds(_DelayRegisterToPush);
		GameInput.IsActive	= true;
		// Unsubscribes here too, so the game-center button no longer reaches this panel once the
		// player has agreed.
		DialogMobileGameCenter.EventButtonRegisterToPushPressed -= EvButtonRegisterToPushPressed;
		HideDialog();
	}

	private void EvButtonRegisterToPushPressed() {
		DialogMobileGameCenter.EventButtonRegisterToPushPressed -= EvButtonRegisterToPushPressed;
	}

	public override void EvEndHiding() {
		// Registration waits until hiding has finished, and the flag is cleared so a later hide
		// does not register again.
		if(m_bRegisterToPush) {
			if(PushNotifications.singleton != null) {
				PushNotifications.singleton.Register();
			}
			m_bRegisterToPush	= false;
		}
		base.EvEndHiding();
	}


}
