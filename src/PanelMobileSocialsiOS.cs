/*
 * A reduced social panel in which Show only activates the root, the score argument is ignored and
 * RefreshText does nothing. Awake records the button root's local position and the panel's parent
 * and world position, so the reparenting methods can move things and put them back.
 */
using TWCore;
using UnityEngine;
using MineTra;

public class PanelMobileSocialsiOS : MonoBehaviour 
{
	[Header("Roots")]
	public GameObject _Root;
	public GameObject _RootButtons;				// Contains the log in / log out buttons (could be moved to drag from menu up to the top location)
	
	[Header("Buttons")]
	public TButtonSFR _BtnInvite;

	private Transform m_COInitParent;
	private Vector3 m_vInitPosition;

	private bool m_bInviteAvailable = true;    public bool InviteAvailable { get { return m_bInviteAvailable; } }


	private Vector3 m_vButtonRootLocalPos = Vector3.zero;
    
    private void Awake()
    {
		// _RootButtons must be assigned, since Awake and both button-parent methods use it without
		// a null check.
		m_vButtonRootLocalPos = _RootButtons.transform.localPosition;

		m_COInitParent = transform.parent;
		m_vInitPosition = transform.position;
	}

	public virtual void Show(int nYourScore)
	{
        _Root.SetActive(true);
	}

	public virtual void Show()
	{
        _Root.SetActive(true);
	}

	public void RefreshText()
	{
	}

	public void Hide() { _Root.SetActive(false); }

	public void SetButtonsParent(Transform coParent, Vector3 vLocalPosition) 
	{
		_RootButtons.transform.SetParent(coParent);
		_RootButtons.transform.localPosition = vLocalPosition;
	}

	public void ResetButtonsParent() 
	{
		_RootButtons.transform.SetParent(transform);
		_RootButtons.transform.localPosition = m_vButtonRootLocalPos;
	}

	public void ResetParent() 
	{
		transform.parent = m_COInitParent;
		transform.position = m_vInitPosition;
	}
}
