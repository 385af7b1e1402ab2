/*
 * Runs a horizontal pager of ranking pages, each showing a scrollable list of leaderboard rows
 * built from Game Center friend entries. Awake records the start positions and hooks every page's
 * list events; Init must then be called to set the drag bounds, reset the pages and lay out the
 * page dots. Touch handlers drag the shared root and, on release, choose a target page, then
 * enable the component so Update eases the root there, swaps the selected dot and plays a sound.
 * Vertical scrolling inside a list and horizontal paging block each other through
 * SetScrollsEnabled and EvItemsScrollMoved.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingMover : TDialogComponent {

	#region DEFINES
	[System.Serializable]
	public class PageData {
		public Transform _Root;
		public GameObject _FriendPrefab;
		public TButtonSFR _BtnDotSelectPage;
		public Transform _DotRoot;
		public GameObject[] _DotOnOff;

		/// <summary>
		/// Rows created by InitScroll. The dictionary maps player id to row so that duplicate ids
		/// across the calls are shown only once.
		/// </summary>
		private List<GUIFriend> m_vFriendsSlot = new List<GUIFriend>();
		private Dictionary<string,GUIFriend> m_vFriendsSlotDictionary = new Dictionary<string, GUIFriend>();
		private List <IDGameCenterWrapper.GCFriend> m_vFriendsScores = new List<IDGameCenterWrapper.GCFriend>();

		public IDScrollableList _Scroll;
		public TextMesh _TextPageTitle;
		public Color _PlayerNameColor = Color.yellow;
		private Color m_DefaultPlayerNameColor;

		public float _DotPitch = 1.0f;

		private Vector3 m_vInitPos;

		/// <summary>
		/// Expects two entries in _DotOnOff: index 0 is shown when selected, index 1 when not.
		/// </summary>
		public bool Selected {
			set {
				_DotOnOff[0].SetActive(value);
				_DotOnOff[1].SetActive(!value);
			}
		}

		public Vector3 InitPos {
			get {
				return m_vInitPos;
			}
		}

		/// <summary>
		/// Stores the page's start position; the pager reads it through InitPos to work out where
		/// the root must sit for this page to be in view.
		/// </summary>
		public void Init(Transform coParent) {
			m_vInitPos = _Root.localPosition;
		}

		public void Move(Vector3 vDelta) {
			_Root.localPosition += vDelta;
		}

		/// <summary>
		/// Hides the rows but keeps them; InitScroll is what destroys them.
		/// </summary>
		public void Reset() {
			_Root.localPosition = m_vInitPos;
			for(int i = 0; i < m_vFriendsSlot.Count; ++i)
				m_vFriendsSlot[i].gameObject.SetActive(false);
			_Scroll.Clear();
		}

		/// <summary>
		/// Destroys the rows from the previous call and builds one row per distinct _Id in
		/// vPlayers, skipping any id already seen. (i+1)%2 alternates a row style flag by list
		/// position: 1 for the first entry, 0 for the second. The local player's row gets the
		/// highlight colour and avatar background. An empty list leaves the scroll empty.
		/// </summary>
		public void InitScroll(List<IDGameCenterWrapper.GCFriend> vPlayers)
		{
			m_vFriendsSlotDictionary.Clear();
			m_vFriendsScores.Clear();
			_Scroll.Clear();

			if(m_vFriendsSlot.Count > 0) {
				for(int i=0; i<m_vFriendsSlot.Count; ++i) {
					GameObject.Destroy(m_vFriendsSlot[i].gameObject);
				}
				m_vFriendsSlot.Clear();
				m_vFriendsSlotDictionary.Clear();
			}

			if (vPlayers.Count > 0)
			{
				for (int i = 0; i < vPlayers.Count ; ++i)
				{
					if( m_vFriendsSlotDictionary.ContainsKey(vPlayers[i]._Id) == false ) {
						GameObject o = GameObject.Instantiate(_FriendPrefab) as GameObject;
						m_vFriendsSlot.Add(o.GetComponent<GUIFriend>());
						m_vFriendsSlotDictionary.Add(vPlayers[i]._Id,m_vFriendsSlot[m_vFriendsSlot.Count-1]);
						m_vFriendsSlot[m_vFriendsSlot.Count-1].InitForGC(vPlayers[i]._Rank, vPlayers[i]._Alias, (int)vPlayers[i]._Value, (i+1) % 2, vPlayers[i]._IsFriend, vPlayers[i]._Id );
						m_vFriendsSlot[m_vFriendsSlot.Count-1].SetAvatar(TSingleton<AvatarsManager>.singleton.GetAvatarPrefab(vPlayers[i]._AvatarId), false );
						if (TSingleton<FriendsManager>.singleton.IsPlayerID(vPlayers[i]._Id))
						{
							m_vFriendsSlot[m_vFriendsSlot.Count-1].AvatarBgrVisible = true;
							m_vFriendsSlot[m_vFriendsSlot.Count-1].FriendNameColor = _PlayerNameColor;
							m_vFriendsSlot[m_vFriendsSlot.Count-1].FriendScoreColor = _PlayerNameColor;
							m_vFriendsSlot[m_vFriendsSlot.Count-1].IndexColor = _PlayerNameColor;
						}
						else
						{
							m_vFriendsSlot[m_vFriendsSlot.Count-1].AvatarBgrVisible = false;
						}
					}
				}

				// The first row hides its separator line.
				if( m_vFriendsSlot.Count > 0 )
					m_vFriendsSlot[0].BgrLineVisile = false;
				
				IDScrollableItem[] items = new IDScrollableItem[m_vFriendsSlot.Count];
				for(int i = 0; i < items.Length; ++i) {
					items[i] = m_vFriendsSlot[i].GetComponent<IDScrollableItem>();
				}
				
				_Scroll.AddRange( items );
			}
		}

		/// <summary>
		/// Appends the social dialog item below the ranking when Facebook or the Game Center
		/// platform is not logged in.
		/// </summary>
		public void InitScroll(List<IDGameCenterWrapper.GCFriend> vPlayers, Transform coDialogSocial )
		{
			InitScroll (vPlayers);
			if( !TSingleton<IDFacebookWrapper>.singleton.IsLoggedIn || !TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn )
				_Scroll.Add(coDialogSocial.GetComponent<IDScrollableItem>());
		}

		/// <summary>
		/// Builds the main list, then appends an empty separator row followed by the players around
		/// the local player's rank. Ids already in the main list are skipped, and these rows hide
		/// their rank. The separator is added only when vPlayerSurroundings is non-empty.
		/// </summary>
		public void InitScroll(List<IDGameCenterWrapper.GCFriend> vPlayers, List <IDGameCenterWrapper.GCFriend> vPlayerSurroundings )
		{
			InitScroll (vPlayers);

			if( vPlayerSurroundings.Count > 0 )
			{
				GameObject o = GameObject.Instantiate(_FriendPrefab) as GameObject;
				m_vFriendsSlot.Add(o.GetComponent<GUIFriend>());
				m_vFriendsSlot[m_vFriendsSlot.Count-1].InitEmpty();
				_Scroll.Add(o.GetComponent<IDScrollableItem>());
				
				for (int i = 0; i < vPlayerSurroundings.Count ; ++i)
				{
					if( m_vFriendsSlotDictionary.ContainsKey(vPlayerSurroundings[i]._Id) == false ) {
						o = GameObject.Instantiate(_FriendPrefab) as GameObject;
						m_vFriendsSlot.Add(o.GetComponent<GUIFriend>());
						m_vFriendsSlotDictionary.Add(vPlayerSurroundings[i]._Id,m_vFriendsSlot[m_vFriendsSlot.Count-1]);
						m_vFriendsSlot[m_vFriendsSlot.Count-1].InitForGC(vPlayerSurroundings[i]._Rank, vPlayerSurroundings[i]._Alias, (int)vPlayerSurroundings[i]._Value, (i+1) % 2, vPlayerSurroundings[i]._IsFriend, vPlayerSurroundings[i]._Id );
						m_vFriendsSlot[m_vFriendsSlot.Count-1].SetAvatar(TSingleton<AvatarsManager>.singleton.GetAvatarPrefab(vPlayerSurroundings[i]._AvatarId), false );
						m_vFriendsSlot[m_vFriendsSlot.Count-1].RankVisible = false;
						if (TSingleton<FriendsManager>.singleton.IsPlayerID(vPlayerSurroundings[i]._Id))
						{
							m_vFriendsSlot[m_vFriendsSlot.Count-1].AvatarBgrVisible = true;
							m_vFriendsSlot[m_vFriendsSlot.Count-1].FriendNameColor = _PlayerNameColor;
							m_vFriendsSlot[m_vFriendsSlot.Count-1].FriendScoreColor = _PlayerNameColor;
							m_vFriendsSlot[m_vFriendsSlot.Count-1].IndexColor = _PlayerNameColor;
						}
						else
						{
							m_vFriendsSlot[m_vFriendsSlot.Count-1].AvatarBgrVisible = false;
						}
						_Scroll.Add(o.GetComponent<IDScrollableItem>());
					}
				}
			}
		}


	}
	#endregion

	#region INSPECTOR

	/// <summary>
	/// Extra distance, in x, that a drag may overshoot past the first or last page.
	/// </summary>
	public Vector2 _MinMaxDrag;
	public Transform _Root;
	public PageData[] _Pages;
	
	public float _BackSpeed = 5.0f;
	public float _SpeedMultiplierOnTouchUp = 1.0f;
	public float _MinPercentToStartDrag = 0.15f;
	public float _DotDist_for_3 = 6.0f;
	public float _DotDist_for_2 = 4.0f;
	/// <summary>
	/// Compared against squared distance in Update, as is _MinDistPosToStop.
	/// </summary>
	public float _SwitchDotDistance = 4.0f;
	public float _MinDistPosToStop = 0.1f;
	
	#endregion

	#region DATA

	bool m_bDragging;
	int m_nPrevSelectedPage;
	int m_nSelectedPage;
	int m_nNumUnlockedPages = 1;

	/// <summary>
	/// Root x range across pages: x is the root position for the last page, y the position for the
	/// first. It is set in Init.
	/// </summary>
	Vector2 m_vMinMaxPosX;
	Vector3 m_vInitPos;
	Vector3 m_vDestPosition;
	Vector3 m_vPrevPosition;
	Vector3 m_vDeltaMove;
	Camera m_COGUICamera;

	#endregion

	#region FRANWORK
	/// <summary>
	/// Starts disabled, so Update runs only while animating. Indexing _Pages[1] requires at least
	/// two pages.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		
		enabled = false;
		m_vInitPos = _Root.localPosition;
		for(int i = 0; i < _Pages.Length; ++i) {
			_Pages[i].Init(_Root);
			_Pages[i]._Scroll.EventTouchDown += new System.Action<IDScrollableList, int, Vector3, Camera>(EvItemsScrollTouchDown);
			_Pages[i]._Scroll.EventTouchUp += new System.Action<IDScrollableList, int, Vector3, Camera>(EvItemsScrollTouchUp);

			_Pages[i]._Scroll.EventItemsMoved += new System.Action<float>(EvItemsScrollMoved);
		}
		
		_Pages[1]._TextPageTitle.text = IDEtceteraWrapper.GetCountryCode();
	}
	
	bool m_bItemsScrollTouchDown;
	void EvItemsScrollTouchDown(IDScrollableList pScroll, int nId, Vector3 vPos, Camera pCamera)
	{
		m_bItemsScrollTouchDown = true;
	}
	
	/// <summary>
	/// When a list starts scrolling under a finger, the pager gives up that touch. It clears the
	/// touch id that EvBtn compares against and animates back to the current page.
	/// </summary>
	void EvItemsScrollMoved(float fDelta)
	{
		if(m_bItemsScrollTouchDown)
		{
			m_nTouchID = INVALID_TOUCH;
			m_nPrevSelectedPage = m_nSelectedPage;
			m_bDragging = false;
			m_vDeltaMove = Vector3.zero;
			m_vDestPosition.x = m_vInitPos.x - _Pages[m_nSelectedPage].InitPos.x;
			enabled = true;
			
			m_bItemsScrollTouchDown = false;
		}
	}
	
	void EvItemsScrollTouchUp(IDScrollableList pScroll, int nId, Vector3 vPos, Camera pCamera)
	{
		m_bItemsScrollTouchDown = false;
	}
	
	/// <summary>
	/// On press, commits any pending dot change and freezes the root where it is. Update is
	/// disabled until release.
	/// </summary>
	public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction) {
		bool bRes = base.EvBtnDown(coRay, nID, vPos, coCamera, performAction);
		if (bRes) {
			m_bDragging = false;
			if (m_nPrevSelectedPage != m_nSelectedPage) {
				_Pages[m_nPrevSelectedPage].Selected = false;
				_Pages[m_nSelectedPage].Selected = true;
				m_nPrevSelectedPage = m_nSelectedPage;
			}
			m_vPrevPosition = vPos;
			m_vDestPosition = _Root.localPosition;
			enabled = false;
		}
		return bRes;
	}
	
	/// <summary>
	/// The move is measured in world units, but the start threshold uses the screen fraction. For
	/// example, with a width of 1000 px and a threshold of 0.15, the finger must travel more than
	/// 150 px horizontally. Until then delta.x is zeroed so the root does not move.
	/// </summary>
	public override void EvBtn(TDialog.InputData cInputData) {
		if (m_nTouchID == cInputData.nID) {
			m_vDeltaMove = cInputData.coCamera.ScreenToWorldPoint(cInputData.vPos) - cInputData.coCamera.ScreenToWorldPoint(m_vPrevPosition);
			m_vDeltaMove.y = m_vDeltaMove.z = 0.0f;
			if(!m_bDragging)
			{
				m_bDragging = Mathf.Abs((cInputData.vPos.x - m_vPrevPosition.x) / Screen.width) > _MinPercentToStartDrag;
				if(m_bDragging)
				{
					// The reference point is reset at drag start, so the threshold distance does
					// not become a sudden jump.
					m_vPrevPosition = cInputData.vPos;
					m_vDestPosition = _Root.localPosition;
					
					// Horizontal dragging locks the vertical lists until Update finishes the snap.
					SetScrollsEnabled(false);
				}

				m_vDeltaMove.x = 0.0f;
			}
			
			if (m_bDragging) {
				Vector3 vNewPos = _Root.localPosition + m_vDeltaMove;
				// The clamp allows overshoot. With bounds of (-20, 0) and a _MinMaxDrag.x of 2, x
				// stays within -22..2.
				vNewPos.x = Mathf.Clamp(vNewPos.x, m_vMinMaxPosX.x - _MinMaxDrag.x, m_vMinMaxPosX.y + _MinMaxDrag.x);
				_Root.localPosition = vNewPos;

				m_vPrevPosition = cInputData.vPos;
				m_vDestPosition = vNewPos;
			}
		}
	}
	
	public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction) {
		bool bRes = base.EvBtnUp(coRay, nID, vPos, coCamera, performAction);
		if (bRes) {
			m_nPrevSelectedPage = m_nSelectedPage;
			// Without a drag, a mostly vertical swipe counts as a tap because its x is zeroed.
			if (!m_bDragging) {
				m_vDeltaMove = coCamera.ScreenToWorldPoint(vPos) - coCamera.ScreenToWorldPoint(m_vPrevPosition);
				if(Mathf.Abs(m_vDeltaMove.x) < Mathf.Abs(m_vDeltaMove.y))
				{
					m_vDeltaMove.x = 0.0f;
				}
				m_vDeltaMove.y = m_vDeltaMove.z = 0.0f;
			}
			
			m_bDragging = false;
			// A finger moving right (positive x) goes to the previous page; moving left goes to
			// the next.
			if (m_vDeltaMove.x > 0) {
				m_nSelectedPage = Mathf.Clamp(m_nSelectedPage - 1, 0, _Pages.Length - 1);
			}
			else if (m_vDeltaMove.x < 0) {
				if(m_nSelectedPage + 1 < _Pages.Length)
					m_nSelectedPage++;
			}
			else {
				// Only tap, stay on nearest page
				m_nSelectedPage = Mathf.RoundToInt((m_nNumUnlockedPages - 1) * Mathf.Abs(_Root.localPosition.x / m_vMinMaxPosX.x));
				m_nSelectedPage = Mathf.Clamp(m_nSelectedPage, 0, _Pages.Length - 1);
			}
			m_vDeltaMove = Vector3.zero;
			// The target root x moves page i to where the first page was: initial root x minus the
			// page's own x. With the root at 0 and pages at 0, 10 and 20, the targets are 0, -10
			// and -20.
			m_vDestPosition.x = m_vInitPos.x - _Pages[m_nSelectedPage].InitPos.x;
			enabled = true;
			m_vPrevPosition = vPos;
		}
		return bRes;
	}

	void Update() {
		// Exponential ease: each frame covers _BackSpeed * deltaTime of the remaining gap. At 5
		// and 60 fps, that is about 8%.
		_Root.localPosition = Vector3.Lerp(_Root.localPosition, m_vDestPosition , _BackSpeed * Time.deltaTime);

		float fSqrDist = (m_vDestPosition - _Root.localPosition).sqrMagnitude;
		// The dot switch and click sound happen once the root is close, not when the target is
		// chosen. The sound uses the new page's pitch.
		if (m_nPrevSelectedPage != m_nSelectedPage && fSqrDist < _SwitchDotDistance) {
			_Pages[m_nPrevSelectedPage].Selected = false;
			_Pages[m_nSelectedPage].Selected = true;
			m_nPrevSelectedPage = m_nSelectedPage;
			if(GetComponent<AudioSource>()) {
				GetComponent<AudioSource>().pitch = _Pages[m_nSelectedPage]._DotPitch;
				GetComponent<AudioSource>().Play();
			}
		}

		// Snapping ends the animation and gives vertical scrolling back to the lists.
		if (fSqrDist < _MinDistPosToStop) {
			_Root.localPosition = m_vDestPosition;
			enabled = false;
			SetScrollsEnabled(true);
		}
	}
	
	/// <summary>
	/// Jumps at once so that the local point vLocalPos is in view. The point's x is negated because
	/// the root moves opposite to its content, then clamped to the page range without overshoot.
	/// </summary>
	public void SetFocus(Vector3 vLocalPos) {
		vLocalPos.y = 0.0f;
		vLocalPos.z = 0.0f;
		vLocalPos.x *= -1.0f;
		
		Vector3 vNewPos = _Root.localPosition;
		vNewPos.x = Mathf.Clamp(vLocalPos.x, m_vMinMaxPosX.x, m_vMinMaxPosX.y);
		_Root.localPosition = vNewPos;
		
		m_vDestPosition = vNewPos;
		enabled = false;
	}
	
	/// <summary>
	/// Animated jump to a page index, clamped to the valid range. The dot update is left to Update.
	/// </summary>
	public void MoveTo(int nPage)
	{
		m_nPrevSelectedPage = m_nSelectedPage;
		nPage = Mathf.Clamp(nPage, 0, _Pages.Length - 1);
		m_nSelectedPage = nPage;
		m_vDestPosition = m_vInitPos;
		m_vDeltaMove = Vector3.zero;
		m_vDestPosition.x = m_vInitPos.x - _Pages[m_nSelectedPage].InitPos.x;
		m_vPrevPosition = Vector3.zero;
		enabled = true;
	}
	
	/// <summary>
	/// Same target calculation as SetFocus, but eased by Update rather than applied at once.
	/// </summary>
	public void MoveTo(Vector3 vLocalPos) {
		vLocalPos.y = 0.0f;
		vLocalPos.z = 0.0f;
		vLocalPos.x *= -1.0f;
		
		Vector3 vNewPos = _Root.localPosition;
		vNewPos.x = Mathf.Clamp(vLocalPos.x, m_vMinMaxPosX.x, m_vMinMaxPosX.y);
		
		m_vDestPosition = vNewPos;
		enabled = true;
	}

	/// <summary>
	/// Must follow Awake, which fills m_vInitPos and each page's InitPos. The last page sets the
	/// far bound. The number of unlocked pages picks the dot layout, and the root is placed
	/// directly on page 0.
	/// </summary>
	public void Init()
	{
		m_vDeltaMove = Vector3.zero;
		m_nNumUnlockedPages = 1;
		enabled = false;
		m_nNumUnlockedPages = 3;
		m_vMinMaxPosX.x = m_vInitPos.x - _Pages[_Pages.Length-1].InitPos.x;
		m_vMinMaxPosX.y = m_vInitPos.x;
		m_nSelectedPage = 0;
		for(int i = 0 ; i < _Pages.Length; ++i) {
			_Pages[i].Reset();
			_Pages[i].Selected = (i == m_nSelectedPage);
		}
		switch(m_nNumUnlockedPages) {
		case 1:
			_Pages[0]._BtnDotSelectPage.Visible = false;
			break;
		case 2:
			_Pages[0]._DotRoot.localPosition = new Vector3(-_DotDist_for_2,0.0f,0.0f);
			_Pages[1]._DotRoot.localPosition = new Vector3(_DotDist_for_2,0.0f,0.0f);
			break;
		case 3:
			_Pages[0]._DotRoot.localPosition = new Vector3(-_DotDist_for_3,0.0f,0.0f);
			_Pages[1]._DotRoot.localPosition = new Vector3(0.0f,0.0f,0.0f);
			_Pages[2]._DotRoot.localPosition = new Vector3(_DotDist_for_3,0.0f,0.0f);
			break;
		}
		_Root.localPosition = m_vInitPos - new Vector3(_Pages[m_nSelectedPage].InitPos.x, 0.0f,0.0f);
	}

	/// <summary>
	/// Commits the dots for the current selection before stepping forward; the new page's dot is
	/// switched by Update when the root arrives.
	/// </summary>
	public void MoveToNextPage() {
		if(m_nSelectedPage + 1 < _Pages.Length) {
			_Pages[m_nPrevSelectedPage].Selected = false;
			_Pages[m_nSelectedPage].Selected = true;
			m_nPrevSelectedPage = m_nSelectedPage;
			m_nSelectedPage++;
			m_vDeltaMove = Vector3.zero;
			m_vDestPosition = m_vInitPos;
			m_vDestPosition.x = m_vInitPos.x - _Pages[m_nSelectedPage].InitPos.x;
			enabled = true;
		}
	}

	public void MoveToPrevPage() {
		if(m_nSelectedPage > 0) {
			_Pages[m_nPrevSelectedPage].Selected = false;
			_Pages[m_nSelectedPage].Selected = true;
			m_nPrevSelectedPage = m_nSelectedPage;
			m_nSelectedPage--;
			m_vDeltaMove = Vector3.zero;
			m_vDestPosition = m_vInitPos;
			m_vDestPosition.x = m_vInitPos.x - _Pages[m_nSelectedPage].InitPos.x;
			enabled = true;
		}
	}
	
	/// <summary>
	/// Toggles vertical scrolling on every page's list together.
	/// </summary>
	public void SetScrollsEnabled(bool bEnabled)
	{
		for(int i = 0; i < _Pages.Length; ++i) {
			_Pages[i]._Scroll.ScrollingEnabled = bEnabled;
		}
	}

	#endregion
}
