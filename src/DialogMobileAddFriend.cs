using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class DialogMobileAddFriend : TDialog
{
	[Header("State Please Wait")]
	public DialogFadeInOut 								_FadeStatePleaseWait;

	[Header("State Add Friend")]
	public DialogFadeInOut 								_FadeStateAddFriend;
	public GameObject 									_TxtFriendAlreadyAdded;
	public DialogFadeInOut 								_TxtFriendSuccessAdd;
	public GameObject 									_TxtFriendNotFound;
	public GameObject 									_TxtFriendError;
	public GameObject 									_TxtFriendSuccess;
	public GameObject 									_TxtDialogDescription;
	public TextMesh 									_TxtFriendNameSuccess;
	public GameObject 									_Cursor;
	public float 										_CursorOffset;
	public TextMesh 									_TxtFriendName;
	public DialogFadeInOut 								_AnimSigningIn;
	public Transform 									_SelectedAvatarRoot;

	[Header("Buttons")]
	public TButtonSFR 									_BtnEnterPlayerID;
	public TButtonSFR 									_BtnAdd;
	public TButtonSFR 									_BtnBack;
	public TButtonSFR 									_BtnLogInToFB;
	public DialogFadeInOut 								_PanelCongfirmAddFriend;
	public DialogFadeInOut 								_ScrollHidingPlane;

	[Header("State Colors")]
	public SOColor 										_ColorEnterName;
	public SOColor 										_ColorPlayerIDCorrect;
	public SOColor 										_ColorPlayerIDNotCorrect;

	[Header("Scroll")]
	public IDScrollableListVertical 					_Scroll;
	public GameObject 									_ScrollSuggestedFriend;
	public IDScrollableItem 							_SIFirstElement;
	public IDScrollableItem 							_SIBtnFacebook;
	public IDScrollableItem 							_SIAddSelectedFriend;
	public IDScrollableItem								_SIPeopleYouMayKnow;
	public IDScrollableItem								_SIInviteMoreFriends;
	public DialogFadeInOut								_FindingFriendsAnim;
	
	[Header("State No Internet Connection")]
	public DialogFadeInOut 								_FadeStateNoInternetConnection;
	
	[Header("Localization")]
	[LocalizationID] public string 						_BtnAddInitTextLocalizationID = "ID_IDSERVICE_FIND_FRIEND";
	[LocalizationID] public string 						_InviteTitleTextLocalizationID = "ID_INVITE_EMAIL_TITLE";
	[LocalizationID] public string 						_InviteBodyTextLocalizationID = "ID_INVITE_EMAIL_BODY";
	
	private bool 										m_bCheckignAliasAvailable;
	private bool 										m_bAliasAvailable;
	private TouchScreenKeyboard							m_pKeyboard;
	private int											m_nFriendAvatarID = 1;
	private string 										m_strFriendId = string.Empty;
	private string 										m_strFriendAlias = string.Empty;
	private bool 										m_bStartPerformed;
	
	private Dictionary<string, IDServiceFriendData> 	m_vFriendsAdded = new Dictionary<string, IDServiceFriendData>();
	private Dictionary<string, IDServiceFriendData> 	m_vFoundedFriends = new Dictionary<string, IDServiceFriendData>();
	private Dictionary<string, IDServiceFriendData> 	m_vFoundedInvitedFriends = new Dictionary<string, IDServiceFriendData>();
	private List<SuggestedFriendScrollSlot> 			m_vFriendsSroll = new List<SuggestedFriendScrollSlot>();
	
	private bool 										m_bScrollToButtom;
	private float										m_fScrollPosition;
	
	//--------------------------------------------------------------------------------------------------------------------------------
	public static event System.Action 					EventEndFadingToDialogGameCenter;
	public static event System.Action 					EventEndFadingToDialogSelectStage;
	public static event System.Action 					EventEndFadingToDialogSelectFriends;
	public static event System.Action<string> 			EventAddedNewFriend;
	public static event System.Action<List<string>>		EventFindingFriendsCompleted;
	public static event System.Action 					EventBtnBackPressed;
	
	//--------------------------------------------------------------------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake();
		
		DialogMobileGameCenter.EventEndFadingToAddFriend += EvDialogGameCenterEndFadingToAddFriendPressed;
		DialogSelectStage.EventEndFadingToAddFriendFromTournament += EvDialogSelectStageEndFadingToAddFriend;
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		DialogMobileGameCenter.EventEndFadingToAddFriend -= EvDialogGameCenterEndFadingToAddFriendPressed;

		FadeScreen.EventEndShowing -= EvEndFadingToLeaderboards;

		DialogSelectStage.EventEndFadingToAddFriendFromTournament -= EvDialogSelectStageEndFadingToAddFriend;

		FadeScreen.EventEndShowing -= EvEndFadingToSelectFriends;

		UnregisterEvents();
	}
    
	//--------------------------------------------------------------------------------------------------------------------------------
	protected override void Start()
	{
		base.Start();
	
		_PanelCongfirmAddFriend.SetVisible(false);
		_ScrollHidingPlane.SetVisible(false);

		HideDialogNow();
		enabled = false;
		m_bStartPerformed = true;
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	void OnApplicationPause(bool bPause)
	{
		if (bPause == false && m_bStartPerformed)
		{
			UpdateDialogState();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void RegisterEvents()
	{
		UnregisterEvents();
		
		SystemManager.EventEndRefreshingInternetConnection += EvInternetConnectionChanged;
		IDFacebookWrapper.EventLogInSuccess += EvLogInToFBSuccess;
		IDFacebookWrapper.EventLogInFailed += EvLogInToFBFailed;
		IDServiceGameCenter.EventFindingFriendsCompleted += EvFindingFriendsCompleted;
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void UnregisterEvents()
	{
		SystemManager.EventEndRefreshingInternetConnection -= EvInternetConnectionChanged;
		IDFacebookWrapper.EventLogInSuccess -= EvLogInToFBSuccess;
		IDFacebookWrapper.EventLogInFailed -= EvLogInToFBFailed;
		IDServiceGameCenter.EventFindingFriendsCompleted -= EvFindingFriendsCompleted;
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	public override void ShowDialog()
	{
		base.ShowDialog();

		_FadeStatePleaseWait.SetVisible(false);
		_FadeStateAddFriend.SetVisible(false);
		_FadeStateNoInternetConnection.SetVisible(false);
		_AnimSigningIn.SetVisible(false);
		
		m_strFriendId = string.Empty;
		m_strFriendAlias = string.Empty;
		m_nFriendAvatarID = 0;
		m_vFriendsAdded.Clear();

		_BtnEnterPlayerID.Enabled = true;
		_BtnBack.Visible = true;
		
		_TxtFriendName.color = _ColorEnterName._Color;
		_TxtFriendName.text = TSingleton<LocalizationManager>.singleton.GetText(_BtnAddInitTextLocalizationID);
		
		_Cursor.SetActive(false);
		
		_BtnAdd.Enabled = false;
		_BtnLogInToFB.Enabled = true;
		_BtnLogInToFB.Visible = !TSingleton<IDFacebookWrapper>.singleton.IsLoggedIn;
		
		_TxtFriendNotFound.SetActive(false);
		_TxtFriendAlreadyAdded.SetActive(false);
		_TxtFriendError.SetActive(false);
		_TxtFriendSuccess.SetActive(false);
		_TxtDialogDescription.SetActive(true);
		_TxtFriendSuccessAdd.SetVisible(false);
		
		SetAvatar(TSingleton<AvatarsManager>.singleton.GetAvatarPrefab(0));
		
		UpdateDialogState();
		
		InitSlots();
		
		RegisterEvents();
		
		FindAllFriends();
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	public override void HideDialog()
	{
		base.HideDialog();
		
		SetAvatar(null);
		
		HideAllStates();
		
		UnregisterEvents();
		
		enabled = false;
	}
		
	//--------------------------------------------------------------------------------------------------------------------------------
	private void HideAllStates()
	{
		_FadeStatePleaseWait.Visible = false;
		_FadeStateAddFriend.Visible = false;
		_FadeStateNoInternetConnection.Visible = false;
		_AnimSigningIn.Visible = false;
		
		enabled = false;
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void UpdateDialogState()
	{
		if (TSingleton<IDServiceGameCenter>.singleton.IsLoggedIn && 
			TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn)
		{
			if (!SystemManager.IsInternetConnection)
			{
				ShowStateNoInternetConnection();
			}
			else
			{
				ShowStateAddFriend();
			}
		}
		else
		if (TSingleton<IDServiceGameCenter>.singleton.IsLoggingIn)
		{
			ShowStatePleaseWait();
		}
		else
		{
			FadeToDialogLeaderboards();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera) 
	{ 
		switch (coDialogComponent.name)
		{
		case "BtnCancel":			EvBtnCancelPressed();
									break;
			
		case "BtnBack":				EvBtnBackPressed();
									break;
			
		case "BtnAdd":				EvBtnAddPressed();
									break;
			
		case "BtnAlias":			EvBtnAliasPressed();
									break;

		case "Btn_RefreshFiends":	EvBtnFindPressed();
									break;
			
		case "Btn_Facebook":		EvBtnLogInToFBPressed();
									break;

		case "Btn_Invite":			EvBtnInvitePressed();
						   			break;

		case "Btn_Add":				EvBtnAddPressed(coDialogComponent);
									break;
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvBtnInvitePressed()
	{	
		string strContent = TSingleton<LocalizationManager>.singleton.GetText(_InviteBodyTextLocalizationID);
		string strSubject = TSingleton<LocalizationManager>.singleton.GetText(_InviteTitleTextLocalizationID);

		IDEtceteraWrapper.ShareWithNativeShareIntent(strContent, strSubject, string.Empty, null);
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvBtnFindPressed()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToSelectFriends;
		FadeScreen.EventEndShowing += EvEndFadingToSelectFriends;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvEndFadingToSelectFriends()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToSelectFriends;
		
		HideDialog();

		if (EventEndFadingToDialogSelectFriends != null)
			EventEndFadingToDialogSelectFriends();
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvBtnAliasPressed()
	{
		if (m_pKeyboard == null && !m_bCheckignAliasAvailable)
		{
			_TxtFriendName.color = _ColorPlayerIDCorrect._Color;
			_TxtFriendName.text = IDServiceGameCenter.FormatPlayerId(m_strFriendId);
			
			_Cursor.SetActive(true);
			
			UpdateCursor();
			
			_TxtFriendNotFound.SetActive(false);
			_TxtFriendAlreadyAdded.SetActive(false);
			_TxtFriendError.SetActive(false);
			_TxtFriendSuccess.SetActive(false);
			_TxtFriendSuccessAdd.SetVisible(false);
			_TxtDialogDescription.SetActive(true);
			
			m_pKeyboard = TouchScreenKeyboard.Open(m_strFriendId, TouchScreenKeyboardType.NumberPad, false, false, false, false, m_strFriendId);
			
			_Scroll.SetAnimatedFocusOnItem(0);
			_Scroll.ScrollingEnabled = false;
			_ScrollHidingPlane.Visible = true;
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void ShowStateNoInternetConnection()
	{
		HideAllStates();
		
		_FadeStateNoInternetConnection.Visible = true;
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void ShowStatePleaseWait()
	{
		HideAllStates();
		
		_FadeStatePleaseWait.Visible = true;
	}

	//--------------------------------------------------------------------------------------------------------------------------------
	private void ShowStateAddFriend()
	{
		HideAllStates();
		
		enabled = true;
		
		_BtnAdd.Enabled = m_bAliasAvailable;
		_PanelCongfirmAddFriend.Visible = m_bAliasAvailable;
		_ScrollHidingPlane.Visible = m_bAliasAvailable;
		
		if (!string.IsNullOrEmpty(m_strFriendId))
		{
			if (m_strFriendId.Length > 0)
			{
				_TxtFriendName.text = IDServiceGameCenter.FormatPlayerId(m_strFriendId);
			}
			else
			{
				_TxtFriendName.color = _ColorEnterName._Color;
				_TxtFriendName.text = TSingleton<LocalizationManager>.singleton.GetText(_BtnAddInitTextLocalizationID);
			}
		}
		else
		{
			_TxtFriendName.color = _ColorEnterName._Color;
			_TxtFriendName.text = TSingleton<LocalizationManager>.singleton.GetText(_BtnAddInitTextLocalizationID);
		}

		_BtnLogInToFB.Visible = !TSingleton<IDFacebookWrapper>.singleton.IsLoggedIn;
		_BtnLogInToFB.Enabled = true;
		
		_FadeStateAddFriend.Visible = true;
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvEndShowingStateRegister()
	{
		_FadeStateAddFriend._EvEndShowing -= EvEndShowingStateRegister;
		
		if (m_pKeyboard == null)
		{
			m_pKeyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.NumberPad, false, false, false, false);
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	public void UpdateCursor()
	{
		_Cursor.transform.localPosition = new Vector3(_TxtFriendName.transform.localPosition.x + _TxtFriendName.GetWidth() / 2 + _CursorOffset,
													  _Cursor.transform.localPosition.y,
													  _Cursor.transform.localPosition.z);
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void Update()
	{
		if (m_pKeyboard != null)
		{
			if (!m_pKeyboard.wasCanceled && !m_pKeyboard.done)
			{
				m_strFriendId = m_pKeyboard.text;

				if (m_strFriendId.Length > 20)
					m_strFriendId = m_strFriendId.Substring(0, 20);
				
				_TxtFriendName.text = IDServiceGameCenter.FormatPlayerId(m_strFriendId);
				
				UpdateCursor();
			}
			else
			{
				_Cursor.SetActive(false);
				
				_Scroll.ScrollingEnabled = true;
				_ScrollHidingPlane.Visible = false;
				
				if (!m_pKeyboard.wasCanceled)
				{
				
					m_pKeyboard = null;

					if (IDServiceGameCenter.ValidatePlayerID(m_strFriendId))
					{
						if (!TSingleton<IDServiceGameCenter>.singleton.ContainAppFriend(IDServiceGameCenter.GetPlayerIdNoChecksum(m_strFriendId)))
						{
							CheckIfAliasAvailable();
						}
						else
						{
							_TxtFriendError.SetActive(false);
							_TxtFriendNotFound.SetActive(false);
							_TxtFriendAlreadyAdded.SetActive(true);
						}
					}
					else
					{
						_TxtFriendNotFound.SetActive(false);
						_TxtFriendAlreadyAdded.SetActive(false);
						_TxtFriendError.SetActive(false);
						
						if (string.IsNullOrEmpty(m_strFriendId) || m_strFriendId.Length == 0)
						{
							_TxtFriendName.color = _ColorEnterName._Color;
							_TxtFriendName.text = TSingleton<LocalizationManager>.singleton.GetText(_BtnAddInitTextLocalizationID);
						}
						else
						{
							_TxtFriendNotFound.SetActive(true);
						}
					}
				}
				else
				{
					m_pKeyboard = null;
					m_strFriendId = string.Empty;
					
					_TxtFriendName.color = _ColorEnterName._Color;
					_TxtFriendName.text = TSingleton<LocalizationManager>.singleton.GetText(_BtnAddInitTextLocalizationID);
				}
			}
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private string GetInputString()
	{
		string strResult = string.Empty;
		
		for (int nNumberIndex = 0; nNumberIndex < 10; ++ nNumberIndex)
		{
			if (Input.GetKeyDown((KeyCode)((int)(KeyCode.Alpha0+nNumberIndex))))
			{
				strResult += nNumberIndex.ToString();
			}
		}
		
		return strResult;
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void CheckIfAliasAvailable()
	{
		_BtnAdd.Enabled = false;
		_PanelCongfirmAddFriend.SetVisible(false);
		_BtnLogInToFB.Enabled = false;
		_AnimSigningIn.Visible = true;
		_ScrollHidingPlane.Visible = true;
		
		_TxtFriendAlreadyAdded.SetActive(false);
		_TxtFriendNotFound.SetActive(false);
		_TxtFriendError.SetActive(false);
		_TxtFriendSuccess.SetActive(false);
		_TxtDialogDescription.SetActive(true);
		
		m_bCheckignAliasAvailable = true;
		
		_BtnEnterPlayerID.Enabled = false;

		HerokuStatistics.FindServerIDID(IDServiceGameCenter.GetPlayerIdNoChecksum(m_strFriendId), delegate(bool result, string data) 
		{				
			if (result)
			{
				if (string.IsNullOrEmpty(data))
					m_bAliasAvailable = false;
				else
					m_bAliasAvailable = true;
			}
			else
			{
				m_bAliasAvailable = false;
			}
		
			if (m_bAliasAvailable)
			{
				try
				{
					IDServiceFriendData friend_data = new IDServiceFriendData();
					friend_data.UnPack(data);
					
					if (friend_data != null)
					{
						m_nFriendAvatarID = friend_data.AvatarId;
						m_strFriendAlias = friend_data.Alias;
						SetAvatar(TSingleton<AvatarsManager>.singleton.GetAvatarPrefab(m_nFriendAvatarID));
					}
					else
					{
						m_bAliasAvailable = false;
					}
				}
				catch (System.Exception exException)
				{
					Debug.LogError(exException.Message);
					m_bAliasAvailable = false;
					result = false;
				}
			}
			
			m_bCheckignAliasAvailable = false;
			_AnimSigningIn.Visible = false;
			
			if (m_bAliasAvailable)
			{
				_TxtFriendName.color = _ColorPlayerIDCorrect._Color;
				_TxtFriendSuccess.SetActive(true);
				_TxtDialogDescription.SetActive(false);
				_TxtFriendNameSuccess.text = m_strFriendAlias;
				_BtnBack.Visible = false;

				ShowStateAddFriend();
			}
			else
			{
				_BtnEnterPlayerID.Enabled = true;
				_BtnBack.Visible = true;
				_TxtFriendName.color = result ? _ColorPlayerIDCorrect._Color : _ColorPlayerIDNotCorrect._Color;
				_TxtFriendSuccess.SetActive(false);
				_TxtDialogDescription.SetActive(true);
				_TxtFriendNotFound.SetActive(result && !_TxtFriendAlreadyAdded.activeSelf);
				_TxtFriendError.SetActive(!result && !_TxtFriendAlreadyAdded.activeSelf);
				
				ShowStateAddFriend();
			}
		} );
	}	
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvBtnCancelPressed()
	{
		m_strFriendId = string.Empty;
		m_strFriendAlias = string.Empty;
		m_nFriendAvatarID = 0;
		m_bAliasAvailable = false;
	
		_BtnEnterPlayerID.Enabled = true;
		_BtnAdd.Enabled = false;
		_PanelCongfirmAddFriend.Visible = false;
		_ScrollHidingPlane.Visible = false;
		_BtnLogInToFB.Enabled = true;
		
		_TxtFriendNotFound.SetActive(false);
		_TxtFriendAlreadyAdded.SetActive(false);
		_TxtFriendError.SetActive(false);
		_TxtFriendSuccess.SetActive(false);
		_TxtFriendSuccessAdd.SetVisible(false);
		_TxtDialogDescription.SetActive(true);
		
		_TxtFriendName.color = _ColorEnterName._Color;
		_TxtFriendName.text = TSingleton<LocalizationManager>.singleton.GetText(_BtnAddInitTextLocalizationID);
		
		_Cursor.SetActive(false);
		
		SetAvatar(TSingleton<AvatarsManager>.singleton.GetAvatarPrefab(0));
		
		_BtnBack.Visible = true;
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvBtnBackPressed()
	{
		if (m_vFriendsAdded.Count > 0)
		{
			foreach (KeyValuePair<string, IDServiceFriendData> kvPair in m_vFriendsAdded)
			{
				TSingleton<IDServiceGameCenter>.singleton.AddAppFriend(kvPair.Value.Id, kvPair.Value.PlatformAlias, kvPair.Value.AvatarId, true);
			}
			
			if (EventFindingFriendsCompleted != null)
				EventFindingFriendsCompleted(new List<string>(m_vFriendsAdded.Keys));
		}
		
		FadeToDialogLeaderboards();
		
		if (EventBtnBackPressed != null)
			EventBtnBackPressed();
	}

	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvBtnAddPressed()
	{
		if (!string.IsNullOrEmpty(m_strFriendId) && 
			m_strFriendId.Length > 0 &&
			!string.IsNullOrEmpty(m_strFriendAlias))
		{
			_TxtFriendAlreadyAdded.SetActive(false);
			_TxtFriendNotFound.SetActive(false);
			_TxtFriendError.SetActive(false);
		
			string strFriendIdNoChecksum = IDServiceGameCenter.GetPlayerIdNoChecksum(m_strFriendId);

			TSingleton<IDServiceGameCenter>.singleton.AddAppFriend(strFriendIdNoChecksum, 
																   m_strFriendAlias, 
																   m_nFriendAvatarID, true);
			
			for (int nSlotIndex = 0; nSlotIndex < m_vFriendsSroll.Count; ++ nSlotIndex)
			{
				if (m_vFriendsSroll[nSlotIndex] != null && 
					m_vFriendsSroll[nSlotIndex].FriendData.Id == strFriendIdNoChecksum)
				{
					m_vFriendsSroll[nSlotIndex].AddedToFriendsList = true;
					break;
				}
			}
			
			_TxtFriendSuccessAdd.Visible = true;
			
			if (EventAddedNewFriend != null)
				EventAddedNewFriend(strFriendIdNoChecksum);
			
			m_strFriendId = string.Empty;
			m_strFriendAlias = string.Empty;
			m_nFriendAvatarID = 0;
			m_bAliasAvailable = false;
		
			_BtnEnterPlayerID.Enabled = true;
			_BtnAdd.Enabled = false;
			_PanelCongfirmAddFriend.Visible = false;
			_ScrollHidingPlane.Visible = false;
			_BtnLogInToFB.Enabled = true;
			
			_TxtFriendNotFound.SetActive(false);
			_TxtFriendAlreadyAdded.SetActive(false);
			_TxtFriendError.SetActive(false);
			_TxtFriendSuccess.SetActive(false);
			_TxtDialogDescription.SetActive(true);
			
			_TxtFriendName.color = _ColorEnterName._Color;
			_TxtFriendName.text = TSingleton<LocalizationManager>.singleton.GetText(_BtnAddInitTextLocalizationID);
			
			_Cursor.SetActive(false);
			
			SetAvatar(TSingleton<AvatarsManager>.singleton.GetAvatarPrefab(0));
			
			_BtnBack.Visible = true;
		}
		else
		{
			_TxtFriendNotFound.SetActive(true);
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void FadeToDialogLeaderboards()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToLeaderboards;
		FadeScreen.EventEndShowing += EvEndFadingToLeaderboards;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvDialogGameCenterEndFadingToAddFriendPressed()
	{
		ShowDialog();
		
		TSingleton<FadeScreen>.singleton.Visible = false;
	}	

	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvDialogSelectStageEndFadingToAddFriend(DialogSelectStage pDialog)
	{
		ShowDialog();
		
		TSingleton<FadeScreen>.singleton.Visible = false;
	}	

	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvEndFadingToLeaderboards()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToLeaderboards;
		
		HideDialog();
	
		DeleteAllScrollSlots();
		
		m_vFoundedFriends.Clear();
		m_vFoundedInvitedFriends.Clear();
		m_vFriendsAdded.Clear();
		
		if (GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT)
		{
			if (EventEndFadingToDialogSelectStage != null)
				EventEndFadingToDialogSelectStage();
		}
		else
		{
			if (EventEndFadingToDialogGameCenter != null)
				EventEndFadingToDialogGameCenter();
		}
	}
		
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvInternetConnectionChanged(bool bEnabled)
	{
		if (_FadeStateNoInternetConnection.Visible && bEnabled)
		{
			UpdateDialogState();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	void EvBtnLogInToFBPressed()
	{
		StartCoroutine(DelayedLogInToFB());
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	IEnumerator DelayedLogInToFB()
	{
		GameInput.IsActive = false;
		
		_BtnLogInToFB.Visible = false;
		
		yield return new WaitForSeconds(0.25f);
		
		GameInput.IsActive = true;
		
		TSingleton<IDFacebookWrapper>.singleton.LoginWithReadPermissions();
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvLogInToFBSuccess()
	{
		_BtnLogInToFB.Visible = false;
		m_bScrollToButtom = true;
		m_fScrollPosition = _Scroll.CurrentScroll;
		
		FindAllFriends();
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvLogInToFBFailed(string strError)
	{
		_BtnLogInToFB.Visible = true;
	}

	//--------------------------------------------------------------------------------------------------------------------------------
	public override void EvKeyESCPressed()
	{
		base.EvKeyESCPressed();
		
		if (_PanelCongfirmAddFriend.Visible)
			EvBtnCancelPressed();
		else
			EvBtnBackPressed();
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void SetAvatar(GameObject goAvatar)
	{	
		if (_SelectedAvatarRoot != null)
		{
			for (int nAvatarIndex = 0; nAvatarIndex < _SelectedAvatarRoot.childCount; ++ nAvatarIndex)
			{
				Destroy(_SelectedAvatarRoot.GetChild(nAvatarIndex).gameObject);
			}
			
			if (goAvatar != null)
				goAvatar.transform.SetParent(_SelectedAvatarRoot, false);
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void FindAllFriends()
	{
		_BtnLogInToFB.Enabled = false;
		
		m_vFoundedFriends.Clear();
		m_vFoundedInvitedFriends.Clear();
		
		_FindingFriendsAnim.Visible = true;
		
		_SIPeopleYouMayKnow.gameObject.SetActive(false);
		_SIInviteMoreFriends.gameObject.SetActive(false);

		_BtnLogInToFB.Visible = false;
		
		TSingleton<IDServiceGameCenter>.singleton.FindAllFriends();
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvFindingFriendsCompleted(Dictionary<string, IDServiceFriendData> vFindedFriends)
	{
		m_vFoundedFriends = new Dictionary<string, IDServiceFriendData>(vFindedFriends);
		
		if (m_vFoundedFriends.Count > 0)
		{
			IDLeaderboards.getFriendsScore("GlobalHS_SF", Json.encode(new List<string>(m_vFoundedFriends.Keys).ToArray()), 
			delegate(bool success, string scores_data)
			{
				print("getFriendsScore success = " + success);
				
				if (success)
				{	
					Dictionary<string, IDServiceFriendData> vOnlineFriends = new Dictionary<string, IDServiceFriendData>();

					string strLeaderboardId = null;
    				List<object> vScores = null;
    				if (IDLeaderboards.DecodeGetScores(scores_data, ref strLeaderboardId, ref vScores))
    				{
	    				foreach (object objScore in vScores)
	    				{
							Dictionary<string, object> objEntry = Json.decode<Dictionary<string, object>>(objScore.ToString());
							if (objEntry != null)
							{
								string strFriendId = (string)objEntry["id"].ToString();
								if (!string.IsNullOrEmpty(strFriendId) && 
									m_vFoundedFriends.ContainsKey(strFriendId))
								{
									vOnlineFriends.Add(strFriendId, m_vFoundedFriends[strFriendId]);
								}
							}
						}
					
						m_vFoundedFriends = vOnlineFriends;
					}
				}
				
				Dictionary<string, string> vInviteFriends = TSingleton<IDServiceGameCenter>.singleton.GetRealFriendsInvites();
				
				foreach (KeyValuePair<string, IDServiceFriendData> kvPair in m_vFoundedFriends)
				{
					if (vInviteFriends.ContainsKey(kvPair.Key))
						vInviteFriends.Remove(kvPair.Key);
				}
				
				if (vInviteFriends.Count > 0)
				{
					List<string> vRandomInviteFriends = new List<string>(vInviteFriends.Keys);
					
					List<string> vRequest = new List<string>();
					
					while (vRequest.Count < 5 && vRandomInviteFriends.Count > 0)
					{
						int nRandomFriend = UnityEngine.Random.Range(0, vRandomInviteFriends.Count);
						
						vRequest.Add(vRandomInviteFriends[nRandomFriend]);
						
						vRandomInviteFriends.RemoveAt(nRandomFriend);
					}
					
					TSingleton<IDServiceGameCenter>.singleton.RetrievePlayersData(vRequest, EvRetrieveRealFriendsDataSuccess, EvRetrieveRealFriendsDataFailed);
				}
				else
				{
					InitSlots();					
				}
			});
		}
		else
		{
			Dictionary<string, string> vInviteFriends = TSingleton<IDServiceGameCenter>.singleton.GetRealFriendsInvites();
			
			foreach (KeyValuePair<string, IDServiceFriendData> kvPair in m_vFoundedFriends)
			{
				if (vInviteFriends.ContainsKey(kvPair.Key))
					vInviteFriends.Remove(kvPair.Key);
			}
			
			if (vInviteFriends.Count > 0)
			{
				List<string> vRandomInviteFriends = new List<string>(vInviteFriends.Keys);
				
				List<string> vRequest = new List<string>();
				
				while (vRequest.Count < 5 && vRandomInviteFriends.Count > 0)
				{
					int nRandomFriend = UnityEngine.Random.Range(0, vRandomInviteFriends.Count);
					
					vRequest.Add(vRandomInviteFriends[nRandomFriend]);
					
					vRandomInviteFriends.RemoveAt(nRandomFriend);
				}
				
				TSingleton<IDServiceGameCenter>.singleton.RetrievePlayersData(vRequest, EvRetrieveRealFriendsDataSuccess, EvRetrieveRealFriendsDataFailed);
			}
			else
			{
				InitSlots();	
			}
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvRetrieveRealFriendsDataSuccess(Dictionary<string, IDServiceFriendData> vPlayersData)
	{
		if (gameObject.activeSelf)
		{
			if (vPlayersData != null)
			{
				foreach (KeyValuePair<string, IDServiceFriendData> kvPair in vPlayersData)
				{
					if (!string.IsNullOrEmpty(kvPair.Key))
					{
						if (!m_vFoundedInvitedFriends.ContainsKey(kvPair.Key))
						{
							m_vFoundedInvitedFriends.Add(kvPair.Key, kvPair.Value);
						}
					}
				}
			}
			
			InitSlots();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvRetrieveRealFriendsDataFailed(string strError)
	{
		if (gameObject.activeSelf)
		{
			InitSlots();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void InitSlots()
	{
		DeleteAllScrollSlots();
		
		_FindingFriendsAnim.Visible = false;
		
		_Scroll.Add(_SIFirstElement);
		_Scroll.Add(_SIAddSelectedFriend);
		
		_BtnLogInToFB.Enabled = true;
		
		bool bCanAddFriends = false;
		foreach (KeyValuePair<string, IDServiceFriendData> kvPair in m_vFoundedFriends)
		{
			if (!TSingleton<IDServiceGameCenter>.singleton.ContainAppFriend(kvPair.Key))
			{
				bCanAddFriends = true;
				break;
			}
		}
		
		foreach (KeyValuePair<string, IDServiceFriendData> kvPair in m_vFoundedInvitedFriends)
		{
			if (bCanAddFriends)
				break;

			if (!TSingleton<IDServiceGameCenter>.singleton.ContainAppFriend(kvPair.Key) &&
				!m_vFoundedFriends.ContainsKey(kvPair.Key))
			{
				bCanAddFriends = true;
				break;
			}
		}
		
		if (bCanAddFriends)
		{
			_SIPeopleYouMayKnow.gameObject.SetActive(true);
			_Scroll.Add(_SIPeopleYouMayKnow);
			
			foreach (KeyValuePair<string, IDServiceFriendData> kvPair in m_vFoundedFriends)
			{
				if (!TSingleton<IDServiceGameCenter>.singleton.ContainAppFriend(kvPair.Key))
				{
					GameObject goSlot = (GameObject)Instantiate(_ScrollSuggestedFriend);			
					SuggestedFriendScrollSlot coSlot = goSlot.GetComponent<SuggestedFriendScrollSlot>();
					
					coSlot.Init(kvPair.Value, false);
					
					AddComponents(coSlot._BtnAdd);
					
					_Scroll.Add(goSlot.GetComponent<IDScrollableItem>());
					
					m_vFriendsSroll.Add(coSlot);
				
					if (m_vFriendsAdded.ContainsKey(kvPair.Key))
					{
						coSlot.AddedToFriendsList = true;
					}
				}
			}
			
			foreach (KeyValuePair<string, IDServiceFriendData> kvPair in m_vFoundedInvitedFriends)
			{
				if (!TSingleton<IDServiceGameCenter>.singleton.ContainAppFriend(kvPair.Key) &&
					!m_vFoundedFriends.ContainsKey(kvPair.Key))
				{
					GameObject goSlot = (GameObject)Instantiate(_ScrollSuggestedFriend);			
					SuggestedFriendScrollSlot coSlot = goSlot.GetComponent<SuggestedFriendScrollSlot>();
					
					coSlot.Init(kvPair.Value, true);
					
					if (m_vFriendsAdded.ContainsKey(kvPair.Key))
					{
						coSlot.AddedToFriendsList = true;
					}
					
					AddComponents(coSlot._BtnAdd);
					
					_Scroll.Add(goSlot.GetComponent<IDScrollableItem>());
					
					m_vFriendsSroll.Add(coSlot);
					
					if (m_vFriendsAdded.ContainsKey(kvPair.Key))
					{
						coSlot.AddedToFriendsList = true;
					}
				}
			}
			
			if (m_vFriendsSroll.Count > 0)
				m_vFriendsSroll[0].SeparatorVisible = false;
		}
		else
		if (TSingleton<IDFacebookWrapper>.singleton.IsLoggedIn)
		{
			_SIInviteMoreFriends.gameObject.SetActive(true);
			_Scroll.Add(_SIInviteMoreFriends);
		}
		else
		{
			_SIPeopleYouMayKnow.gameObject.SetActive(true);
			_Scroll.Add(_SIPeopleYouMayKnow);
		}
		
		if (!TSingleton<IDFacebookWrapper>.singleton.IsLoggedIn)
		{
			_BtnLogInToFB.Visible = true;
			_Scroll.Add(_SIBtnFacebook);
		}

		if (m_bScrollToButtom)
		{
			m_bScrollToButtom = false;
			
			_Scroll.SetScrollPosition(m_fScrollPosition);
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void EvBtnAddPressed(TDialogComponent coDialogComponent)
	{
		for (int nFriendsScroll = 0; nFriendsScroll < m_vFriendsSroll.Count; ++ nFriendsScroll)
		{
			if (m_vFriendsSroll[nFriendsScroll] != null && 
				m_vFriendsSroll[nFriendsScroll]._BtnAdd == coDialogComponent &&
				!m_vFriendsAdded.ContainsKey(m_vFriendsSroll[nFriendsScroll].FriendData.Id))
			{
				m_vFriendsSroll[nFriendsScroll].AddedToFriendsList = true;
				
				m_vFriendsAdded.Add(m_vFriendsSroll[nFriendsScroll].FriendData.Id, m_vFriendsSroll[nFriendsScroll].FriendData);
				break;
			}
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	private void DeleteAllScrollSlots()
	{
		_Scroll.Clear();
		
		List<TButtonSFR> vRemoveComponents = new List<TButtonSFR>();
		
		for (int nSlot = m_vFriendsSroll.Count - 1; nSlot >= 0; -- nSlot)
			vRemoveComponents.Add(m_vFriendsSroll[nSlot]._BtnAdd);
		
		if (vRemoveComponents.Count > 0)
		{
			RemoveComponents(vRemoveComponents.ToArray());
		}
		
		vRemoveComponents.Clear();
		
		for (int nSlot = m_vFriendsSroll.Count - 1; nSlot >= 0; -- nSlot)
			Destroy(m_vFriendsSroll[nSlot].gameObject);
		
		m_vFriendsSroll.Clear();
	}
	
	//--------------------------------------------------------------------------------------------------------------------------------
	[System.Diagnostics.Conditional("DEBUG_DIALOG_ADD_FRIENDS")]
	private void Log(string strMessage)
	{
		#if UNITY_EDITOR
		Debug.Log(strMessage);
		#endif
	}
}
