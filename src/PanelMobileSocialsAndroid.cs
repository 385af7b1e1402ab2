/*
 * Shows and hides a social panel whose score block, hint text and login labels follow the login
 * state reported by IDGameCenterWrapper. Awake records the panel's parent and world position, plus
 * the button root's local position. SetButtonsParent and ResetButtonsParent use these to move the
 * buttons elsewhere and back, and ResetParent does the same for the panel. The invite flag starts
 * true and nothing here changes it.
 */
using TWCore;
using UnityEngine;
using MineTra;

public class PanelMobileSocialsAndroid : MonoBehaviour 
{
	[Header("Roots")]
	public GameObject _Root;
	public GameObject _RootScore;				// Contains the score
	public GameObject _RootButtons;				// Contains the log in / log out buttons (could be moved to drag from menu up to the top location)
	public GameObject _RootText;				// Contains the text that informs you to log in to enable chat
	
	[Header("Buttons")]
	public TButtonSFR _BtnInvite;

	[Header("GameCenter")]
	public TButtonSFR _BtnLogInGooglePlus;
	public TButtonSFR _BtnLogOutGooglePlus;
	public GameObject _TextLogInGPlusForStars;
	public GameObject _TextGooglePGS;

	[Header("Texts")]
	public TextMesh _TxtYourScore;

	private Transform m_COInitParent;
	private Vector3 m_vInitPosition;

	private bool m_bInviteAvailable = true;    public bool InviteAvailable { get { return m_bInviteAvailable; } }


	private Vector3 m_vButtonRootLocalPos = Vector3.zero;
    
    private void Awake()
    {
		if(_RootButtons != null)
		{
			// The button root is optional; if it is unassigned, the stored position stays zero and
			// the button-parent methods do nothing.
			m_vButtonRootLocalPos = _RootButtons.transform.localPosition;
		}

		m_COInitParent = transform.parent;
		// Stored in world space, so ResetParent can put the panel back in the same spot whatever
		// the parent.
		m_vInitPosition = transform.position;
	}

	/// <summary>
	/// The labels read the static PlatformHasLoggedIn, while the score and text roots read
	/// PlatformIsLoggedIn on the singleton. This overload also writes the formatted score.
	/// </summary>
	public virtual void Show(int nYourScore)
	{
        _Root.SetActive(true);
		if(_TextGooglePGS != null)
		{
			_TextGooglePGS.SetActive(IDGameCenterWrapper.PlatformHasLoggedIn);
		}
		if(_TextLogInGPlusForStars != null)
		{
			_TextLogInGPlusForStars.SetActive(!IDGameCenterWrapper.PlatformHasLoggedIn);
		}
		if(_BtnLogInGooglePlus != null) _BtnLogInGooglePlus.Visible = true;
		if(_BtnLogOutGooglePlus != null) _BtnLogOutGooglePlus.Visible = true;

		_RootScore.SetActive(!IDGameCenterWrapper.singleton.PlatformIsLoggedIn);
		_RootText.SetActive(!IDGameCenterWrapper.singleton.PlatformIsLoggedIn);
		_TxtYourScore.text = UtilText.FormatScore(nYourScore);
	}

	public virtual void Show()
	{
        _Root.SetActive(true);
		if(_TextGooglePGS != null)
		{
			_TextGooglePGS.SetActive(IDGameCenterWrapper.PlatformHasLoggedIn);
		}
		if(_TextLogInGPlusForStars != null)
		{
			_TextLogInGPlusForStars.SetActive(!IDGameCenterWrapper.PlatformHasLoggedIn);
		}
		if(_BtnLogInGooglePlus != null) _BtnLogInGooglePlus.Visible = true;
		if(_BtnLogOutGooglePlus != null) _BtnLogOutGooglePlus.Visible = true;

		_RootScore.SetActive(!IDGameCenterWrapper.singleton.PlatformIsLoggedIn);
		_RootText.SetActive(!IDGameCenterWrapper.singleton.PlatformIsLoggedIn);
	}

	public void RefreshText()
	{
		if(_TextGooglePGS != null)
		{
			_TextGooglePGS.SetActive(IDGameCenterWrapper.PlatformHasLoggedIn);
		}
		if(_TextLogInGPlusForStars != null)
		{
			_TextLogInGPlusForStars.SetActive(!IDGameCenterWrapper.PlatformHasLoggedIn);
		}
	}

	public void Hide() { _Root.SetActive(false); }

	public void SetButtonsParent(Transform coParent, Vector3 vLocalPosition) 
	{
		if(_RootButtons != null)
		{
			_RootButtons.transform.SetParent(coParent);
			_RootButtons.transform.localPosition = vLocalPosition;
		}
	}

	public void ResetButtonsParent() 
	{
		if(_RootButtons != null)
		{
			// Returns the buttons under this panel at the local position recorded in Awake.
			_RootButtons.transform.SetParent(transform);
			if(_RootButtons != null)
			{
				_RootButtons.transform.localPosition = m_vButtonRootLocalPos;
			}
		}
	}

	public void ResetParent() 
	{
		// Assigning transform.parent keeps the world position, and the position saved in Awake is
		// then reapplied.
		transform.parent = m_COInitParent;
		transform.position = m_vInitPosition;
	}
}
