/*
 * Drives one leaderboard row: text meshes for rank, name and score, an avatar slot, a background
 * colour and a button for collecting stars a friend has earned. An InitEmpty or InitForGC call
 * fills every part of the row at once through the individual setters, each of which does nothing
 * when its target reference is not assigned. A star count stored by SetHarvestStars is shown only
 * after ShowStarsToharvest, and HarvestStars moves it into the save data. LocalPosition, Parent
 * and COTransform use the transform cached in Awake, so they are only usable after Awake has run.
 */
using UnityEngine;

public class GUIFriend : MonoBehaviour
{
	#region Exposed GUI Parameters
	[Header("Colors")]
	public BoxCollider _Collider;
	[Header("Colors")]
	public Color[] _BgrColors;
	
	[Header("Avatar")]
	public Transform _AvatarRoot;
	public GameObject _AvatarBgr;
	public GameObject _IsRealFriend;
	
	[Header("Backgrounds")]
	public Renderer _BgrRenderer;
	public Renderer _BgrPointsRenderer;
	public Renderer _BgrLineRenderer;
	
	[Header("Text")]
	public TextMesh _FriendName;
	public TextMesh _FriendScore;
	public TextMesh _FriendIndex;
	
	[Header("Harvest Stars")]
	public TextMesh _HarvestStars;
	public TButton _HarvestButton;
	public Material _MaterialStarHarvestingDisabled;
	
	[Header("Just Unlocked")]
	public DialogFadeInOut _FadeJustUnlocked;
		
	#endregion

	#region Public properties

	public bool IsRealFriend
	{
		set {
			if(_IsRealFriend != null)
			{
				_IsRealFriend.SetActive(value);
			}
		}
	}
	
	public bool BgrLineVisile
	{
		set {
			if(_BgrLineRenderer != null)
			{
				_BgrLineRenderer.enabled = value;
			}
		}
	}
	
	public int _FriendMaxLength = 20;
	
	// AVATAR
	public GameObject GetAvatar()
	{
		return  (_AvatarRoot != null && _AvatarRoot.childCount > 0) ? _AvatarRoot.GetChild(0).gameObject : null;
	}
	/// <summary>
	/// Unity's Destroy is deferred to the end of the frame, so counting up against childCount still
	/// visits every old child. The new avatar is parented with worldPositionStays false, so it
	/// keeps its local offset under the root.
	/// </summary>
	public void SetAvatar(GameObject goNewAvatar, bool bDestroyPrevAvatar = false)
	{
		if(_AvatarRoot != null)
		{
			if(bDestroyPrevAvatar)
			{
				for(int i = 0; i < _AvatarRoot.childCount; i++)
				{
					Destroy(_AvatarRoot.GetChild(i).gameObject);
				}
			}
			if(goNewAvatar != null)
			{
				goNewAvatar.transform.SetParent(_AvatarRoot, false);
			}
		}
	}
	
	// Rank
	public bool RankVisible
	{
		set {
			if(_FriendIndex != null)
			{
				_FriendIndex.gameObject.SetActive(value);
			}
		}
	}
	
	// Avatar bgr
	public bool AvatarBgrVisible
	{
		get {
			return _AvatarBgr != null && _AvatarBgr.activeSelf;
		}
		set {
			if(_AvatarBgr != null)
			{
				_AvatarBgr.SetActive(value);
			}
		}
	}
	
	// NAME
	public string FriendName
	{
		get {
			return _FriendName != null ? _FriendName.text : string.Empty;
		}
		set {
			if(_FriendName != null)
			{
				// The name is cut to _FriendMaxLength characters before being upper-cased; for
				// example, with the default of 20, a 25-character name shows only its first 20
				// characters.
				if(value.Length > _FriendMaxLength)
				{
					_FriendName.text = (value.Substring(0,_FriendMaxLength)).ToUpper();
				}
				else
				{
					_FriendName.text = value.ToUpper();
				}
			}
		}
	}
	public Color FriendNameColor
	{
		get {
			return _FriendName != null ? _FriendName.color : Color.white;
		}
		set {
			if(_FriendName != null)
			{
				_FriendName.color = value;
			}
		}
	}
	
	// SCORE
	public string FriendScore
	{
		get {
			return _FriendScore != null ? _FriendScore.text : string.Empty;
		}
		set {
			if(_FriendScore !=  null)
			{
				_FriendScore.text = value;
			}
		}
	}
	public Color FriendScoreColor
	{
		get {
			return _FriendScore != null ? _FriendScore.color : Color.white;
		}
		set {
			if(_FriendScore != null)
			{
				_FriendScore.color = value;
			}
		}
	}
	
	public string FriendIndex
	{
		get {
			return _FriendIndex != null ? _FriendIndex.text : string.Empty;
		}
		set {
			if(_FriendIndex != null)
			{
				_FriendIndex.text = (value);
			}
		}
	}
	
	public Color IndexColor
	{
		get {
			return _FriendIndex != null ? _FriendIndex.color : Color.white;
		}
		set {
			if(_FriendIndex != null)
			{
				_FriendIndex.color = value;
			}
		}
	}
	
	public bool HasStarsToHarvest
	{
		get {
			// Reads the count kept by SetHarvestStars and cleared by HarvestStars, not the star
			// label's text.
			return (m_nStarsToHarvest > 0);
		}
	}
	
	#endregion
	
	#region Private Members
	
	/// <summary>
	/// Set through SetFriendID and read by GetIndex; separate from the rank text shown by
	/// SetFriendIndex.
	/// </summary>
	private int m_index;
	private string m_strFriendID = string.Empty;
	private Transform m_COTransform;
	
	public Vector3 LocalPosition
	{
		get { return m_COTransform.localPosition;}
		set { m_COTransform.localPosition = value;}
	}
	
	public Transform Parent
	{ 
		set { m_COTransform.parent = value; }
	}

	public Transform COTransform
	{
		get { return m_COTransform; }
	}	
	
	private int m_nStarsToHarvest = 0;
	#endregion
	
	#region Unity Callbacks
	
	void Awake() 
	{
		m_COTransform = transform;
	}
	
	#endregion
	
	#region Public Methods
	
	/// <summary>
	/// Renderer.material gives each renderer its own material instance, so the colour change stays
	/// on this row. Index 0 is the colour InitEmpty uses.
	/// </summary>
	public void SetBgrColor(int nIndex)
	{
		if(_BgrRenderer != null && nIndex < _BgrColors.Length)
		{	
			_BgrRenderer.material.color = _BgrColors[nIndex];
			
			if(_BgrPointsRenderer != null)
			{
				_BgrPointsRenderer.material.color = _BgrColors[nIndex];
			}
		}
	}
	
	public void SetFriendName(string strName)
	{
		string strFriendName = strName.ToUpper();
		FriendName = strFriendName;
	}
	public void SetFriendScore(int nScore)
	{
		if(_FriendScore != null)
		{
			// A negative score hides the score text; InitEmpty relies on this by passing -1.
			if(nScore >= 0)
			{
				_FriendScore.gameObject.SetActive(true);
				
				
				// The score is zero-padded to nine digits, then split into groups of three.
				// 1234567 becomes "001234567", then "001 234567"; the second insert lands at 7
				// because the first space shifted the digits. The result is "001 234 567". Scores
				// of ten digits or more are not padded, so the groups drift, as in "123 456 7890".
				string strScore = nScore.ToString("D9");
				strScore = strScore.Insert(3, " ");
				strScore = strScore.Insert(7, " ");
				_FriendScore.text = strScore;
			}
			else
			{
				_FriendScore.gameObject.SetActive(false);
			}
		}
	}
	
	public void SetFriendIndex(int nIndex)
	{
		if(_FriendIndex != null)
		{
			if(nIndex >= 0)
			{
				_FriendIndex.gameObject.SetActive(true);
				// Ranks get at least two digits, so 5 shows as "05" and 123 as "123".
				_FriendIndex.text = nIndex.ToString("D2");
			}
			else
			{
				_FriendIndex.gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// The label changes only for a positive count, so a zero keeps the previous text. The button
	/// is always hidden here; ShowStarsToharvest reveals it later if there is anything to collect.
	/// </summary>
	public void SetHarvestStars(int stars_no)
	{
		m_nStarsToHarvest = stars_no;
		if(_HarvestStars != null && stars_no > 0 )
		{
			_HarvestStars.text = stars_no.ToString();
		}
		if( _HarvestButton != null )
		{
			_HarvestButton.SetVisible(false);
		}
	}
	
	public void ShowStarsToharvest()
	{
		_HarvestButton.SetVisible(m_nStarsToHarvest > 0 );
	}
	
	public void SetFriendID(string id, int index)
	{
		m_strFriendID = id;
		m_index = index;
	}
	
	public string FriendID
	{
		get { return m_strFriendID; }
	}
	
	public int GetIndex()
	{
		return m_index;
	}

	// INITS		
	public virtual void InitEmpty()
	{
		BgrLineVisile = true;
			
		SetFriendIndex(-1);
		SetFriendName(string.Empty);
		SetFriendScore(-1);
		SetBgrColor(0);
		AvatarBgrVisible = false;
	}
	public virtual void InitForGC(int nIndex, string strName, int nScore, int nBgrColorIndex, bool bIsRealFriend, string strPlayerID)
	{	
		IsRealFriend = bIsRealFriend;
		BgrLineVisile = true;
		m_strFriendID = strPlayerID;
		
		SetFriendIndex(nIndex);
		SetFriendName(strName);
		SetFriendScore(nScore);
		SetBgrColor(nBgrColorIndex);
	}
	
	public virtual void InitForGC( int nIndex, string strName, int nScore, int nBgrColorIndex, int nHarvestStars, string strPlayerID)
	{	
		IsRealFriend = false;
		BgrLineVisile = true;
		m_strFriendID = strPlayerID;
		SetFriendIndex(nIndex);
		SetFriendName(strName);
		SetFriendScore(nScore);
		SetBgrColor(nBgrColorIndex);
		SetHarvestStars(nHarvestStars);
	}
	/// <summary>
	/// The stored entry for this friend is zeroed, the pending stars are added to the saved total,
	/// and the count is cleared. Clearing the count makes HasStarsToHarvest false and makes a
	/// second call add nothing.
	/// </summary>
	public void HarvestStars()
	{
		PlayerPrefsWrapper.SetInt("harvest_"+m_strFriendID,0);
		SaveGame.CurrentNumCollectedStars += m_nStarsToHarvest;
		m_nStarsToHarvest = 0;
		_HarvestButton.SetVisible(false);
	}
	
	public void InitJustUnlocked()
	{
		if(_FadeJustUnlocked != null){
			 _FadeJustUnlocked.SetVisible(true);
		}
	}
	
	public void ShowJustUnlocked()
	{
		if(_FadeJustUnlocked != null)
		{
			_FadeJustUnlocked.Visible = false;
		}
	}
	
	#endregion
	
	#region Event receivers
	
	/// <summary>
	/// The touch and swipe receivers do nothing here; subclasses override them to react.
	/// </summary>
	public virtual void EvTouchDown(int nID, Vector3 vPos, Camera coCamera)
	{
	}
	
	public virtual void EvTouchUp(int nID, Vector3 vPos, Camera coCamera)
	{
	}

	public virtual void EvSwipeLeft()
	{
		
	}
	
	public virtual void EvSwipeRight()
	{
		
	}
	#endregion
}
