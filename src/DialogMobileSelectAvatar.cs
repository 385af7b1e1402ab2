/*
 * Runs a mobile screen where the player picks an avatar, buys locked avatars with collected stars
 * and shares their player ID, then fades back toward the Game Center dialog. It opens when
 * DialogMobileGameCenter finishes fading to it and fills its buttons and labels from
 * AvatarsManager and IDServiceGameCenter. Cancel, Select and ESC all start a screen fade and an
 * avatar upload at the same time. Whichever of the two finishes last raises one of the two static
 * events, and the stage type picks which one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogMobileSelectAvatar : TDialog
{
	public static event Action EventEndFadingToDialogGameCenter;
	public static event Action EventEndFadingToDialogGameCenterTournament;

	/// <summary>
	/// Index into both _Avatars and the AvatarsManager prefabs. ShowDialog overwrites it with the
	/// stored avatar ID each time the dialog opens.
	/// </summary>
	int m_nSelectedAvatarID = 1;
	string m_strRegisterName = string.Empty;
	[Header("DialogMobileSelectAvatar")]
	public TextMesh _TxtStateRegisterName;
	public TextMesh _TxtPlayerID;
	public Transform _SelectedAvatarRoot;
	[ArrayPrettyIndexer(1, "Avatar")]
	public ButtonMobileSelectAvatar[] _Avatars;
	[Header("PanelPurchaseAvatar")]
	public PanelPurchaseAvatarConfirm _PanelConfirm;
	public TButtonSFR _BtnSelect;
	/// <summary>
	/// True from the upload request until its callback runs. It tells the fade-end handler whether
	/// it must finish the transition itself.
	/// </summary>
	bool m_bUpdatingAvatar;

	public override void Awake() 
	{
		base.Awake();
		DialogMobileGameCenter.EventEndFadingToSelectAvatar += EvDialogGameCenterEndFadingToSelectAvatar;

		for(int ii = 0; ii < _Avatars.Length; ++ii)	{
			_Avatars[ii].EventAvatarPressed += EvAvatarPressed;
		}

		IDCloudManager.EventConsumedDataCloud += EvNewDataFromCloud;
	}
	
	public override void OnDestroy() 
	{
		base.OnDestroy();
		// The fade handler is only attached during a transition, so it is detached here in case
		// the object is destroyed mid-fade.
		FadeScreen.EventEndShowing -= EvEndFadingToLeaderboards;
		DialogMobileGameCenter.EventEndFadingToSelectAvatar -= EvDialogGameCenterEndFadingToSelectAvatar;
		IDCloudManager.EventConsumedDataCloud -= EvNewDataFromCloud;
	}

	protected override void Start()
	{
		base.Start();
		_PanelConfirm.gameObject.SetActive(false);
		// The dialog stays hidden and disabled until DialogMobileGameCenter's fade event opens it.
		HideDialogNow(); // Force to hide now
		enabled = false;
	}
	
	public override void ShowDialog()
	{
		base.ShowDialog();

		// Select stays hidden until the player picks an avatar that differs from the stored one.
		_BtnSelect.SetVisible(false);
		for(int ii = 0; ii < _Avatars.Length; ++ii) {
			// Button ii gets prefab ii, so a button's position in the array matches its avatar ID.
			_Avatars[ii].Avatar = AvatarsManager.singleton.GetAvatarPrefab(ii);
			_Avatars[ii].IsSelected = false;
			_Avatars[ii].Init();
		}

		m_strRegisterName = IDServiceGameCenter.singleton.PlayerAlias;
		m_nSelectedAvatarID = IDServiceGameCenter.singleton.PlayerAvatarId;
		_TxtPlayerID.text = IDServiceGameCenter.FormatPlayerId(IDServiceGameCenter.singleton.PlayerIdWithChecksum);
		_TxtStateRegisterName.text = m_strRegisterName.ToUpper();
		SetAvatar(AvatarsManager.singleton.GetAvatarPrefab(m_nSelectedAvatarID));
		SelectAvatar(m_nSelectedAvatarID, true);
	}

	void SetAvatar(GameObject goAvatar)
	{
		if(_SelectedAvatarRoot != null) {
			// Destroy is deferred to the end of the frame, so childCount does not shrink while
			// this loop runs.
			for(int ii = 0; ii < _SelectedAvatarRoot.childCount; ++ii) {
				Destroy(_SelectedAvatarRoot.GetChild(ii).gameObject);
			}
			if(goAvatar != null) {
				goAvatar.transform.SetParent(_SelectedAvatarRoot, false);
			}
		}
	}

	void SelectAvatar(int nIndex, bool bSelected)
	{
		// Only the upper bound is checked here, so callers must not pass negative indices.
		if(nIndex < _Avatars.Length) {
			_Avatars[nIndex].IsSelected = bSelected;
		}
	}
	
	public override void HideDialog() 
	{
		base.HideDialog();
		SetAvatar(null);

		for(int ii = 0; ii < _Avatars.Length; ++ii)	{
			_Avatars[ii].Avatar = null;
		}

		enabled = false;
	}

	//! Method called when a DialogComponent is pressed
	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera) {
		switch (coDialogComponent.name) {
			case "BtnCancel": EvBtnCancelPressed (); break;
			case "BtnShare_Android": case "BtnShare_iOS": EvBtnSharePressed (); break;
			case "BtnYes": EvBtnConfirmPurchase (); break;
			case "BtnNo": _PanelConfirm.Hide(); break;
			case "BtnSelect": EvBtnSelectAvatarPressed();break;
		}
	}

	void EvBtnConfirmPurchase()
	{
		if(_PanelConfirm.BtnSelectedAvatar != null) {
			// The star total is clamped at zero, so 30 stars with a cost of 50 leaves 0.
			SaveGame.CurrentNumCollectedStars = Mathf.Max(0, SaveGame.CurrentNumCollectedStars - _PanelConfirm.BtnSelectedAvatar.UnlockValue);
			_PanelConfirm.BtnSelectedAvatar.IsUnlocked = true;
			for(int ii = 0; ii < _Avatars.Length; ++ii)	{
				// Each button is re-initialised so it reflects the new star total and unlock
				// state.
				_Avatars[ii].Init();
			}
			SelectAvatar(_PanelConfirm.BtnSelectedAvatar.AvatarID);
			_PanelConfirm.Hide();
		}
	}
	
	void EvAvatarPressed(ButtonMobileSelectAvatar pButton)
	{
		switch(pButton.UnlockType) {
			case ButtonMobileSelectAvatar.EUnlockType.NONE: 	SelectAvatar(pButton.AvatarID);				break;
			case ButtonMobileSelectAvatar.EUnlockType.PRESTIGE:	EvBtnAvatarForPrestigePressed(pButton);		break;
			case ButtonMobileSelectAvatar.EUnlockType.PURCHASE:	EvBtnAvatarForStarsPressed(pButton);		break;
			default: Debug.LogWarning("EvBtnAvatarPressed -> Type Not Supported = " + pButton.UnlockType); break;
		}
	}

	void EvBtnAvatarForPrestigePressed(ButtonMobileSelectAvatar pButton)
	{
		// A locked prestige avatar ignores presses, and no purchase is offered for it.
		if(pButton.IsUnlocked) {
			SelectAvatar(pButton.AvatarID);
		}
	}
	
	void EvBtnAvatarForStarsPressed(ButtonMobileSelectAvatar pButton)
	{
		if(pButton.IsUnlocked) {
			SelectAvatar(pButton.AvatarID);
		}
		else {
			_PanelConfirm.Show(pButton);
		}
	}

	void SelectAvatar(int nAvatarID)
	{
		// Showing the button is one-way. Picking the stored avatar again, for example 3 → 5 → 3,
		// leaves Select visible.
		if(nAvatarID != m_nSelectedAvatarID && !_BtnSelect.Visible) {
			_BtnSelect.Visible = true;
		}

		// Negative IDs become 0, which keeps the index-based overload within range.
		nAvatarID = Mathf.Max(nAvatarID, 0);
		// The old button is deselected before the ID changes.
		SelectAvatar(m_nSelectedAvatarID, false);
		m_nSelectedAvatarID = nAvatarID;
		SetAvatar(AvatarsManager.singleton.GetAvatarPrefab(m_nSelectedAvatarID));
		SelectAvatar(m_nSelectedAvatarID, true);
	}
	
	void EvBtnSharePressed()
	{
		string strMessage = string.Format(LocalizationManager.singleton.GetText("ID_FRIEND_INVITE_BODY"), IDServiceGameCenter.singleton.PlayerIdWithChecksum);
		string strSubject = LocalizationManager.singleton.GetText("ID_FRIEND_INVITE_TITLE");
		IDEtceteraWrapper.ShareWithNativeShareIntent(strMessage, strSubject, string.Empty, null);
	}
	
	void EvBtnCancelPressed()
	{
		// Cancel restores the stored ID, so the upload below resends the unchanged avatar.
		m_nSelectedAvatarID = IDServiceGameCenter.singleton.PlayerAvatarId;
		FadeToDialogLeaderboards();
	}
	
	void EvBtnSelectAvatarPressed()
	{
		FadeToDialogLeaderboards();
	}
	
	void FadeToDialogLeaderboards()
	{
		// Removing the handler before adding it prevents a double subscription if the exit is
		// triggered twice.
		FadeScreen.EventEndShowing -= EvEndFadingToLeaderboards;
		FadeScreen.EventEndShowing += EvEndFadingToLeaderboards;
		FadeScreen.singleton.Visible = true;

		// Update avatar in GameCenter
		m_bUpdatingAvatar = true;
		// This callback may run before or after the fade ends, and m_bUpdatingAvatar records which
		// case happened.
		IDServiceGameCenter.singleton.UpdateAvatar(m_nSelectedAvatarID, EvUpdatingAvatarCompleted);
	}
	
	void EvEndFadingToLeaderboards()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToLeaderboards;
		HideDialog();
		// If the upload finished while the dialog was still visible, its event was suppressed, so
		// it is raised here instead.
		if(!m_bUpdatingAvatar) {
			EvUpdatingAvatarCompleted(true);
		}
	}

	void EvUpdatingAvatarCompleted(bool bSuccess)
	{
		m_bUpdatingAvatar = false;
		// While the dialog is visible the fade has not ended, so the event is left to
		// EvEndFadingToLeaderboards.
		if(!Visible) {
			if(GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT) {
				if(EventEndFadingToDialogGameCenterTournament != null) {
					EventEndFadingToDialogGameCenterTournament();
				}
			}
			else {
				if(EventEndFadingToDialogGameCenter != null) {
					EventEndFadingToDialogGameCenter();
				}
			}
		}
	}
	
	void EvDialogGameCenterEndFadingToSelectAvatar()
	{
		ShowDialog();
		// The dialog is filled before the fade is removed, so the player never sees it empty.
		FadeScreen.singleton.Visible = false;
	}

	public override void EvKeyESCPressed()
	{
		base.EvKeyESCPressed();
		EvBtnCancelPressed();
	}

	void EvNewDataFromCloud()
	{
		for(int ii = 0; ii < _Avatars.Length; ++ii)	{
			// Cloud data can change star totals or unlocks, so every button is refreshed.
			_Avatars[ii].Init();
		}
	}
}
