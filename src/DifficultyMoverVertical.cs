/*
 * Runs a vertical, drag-driven selector over difficulty pages by sliding the root transform along
 * y only. A touch drag moves the root directly, and on release the page is chosen from the drag
 * direction or from the root's position. Every page change goes through SetDifficulty, marks the
 * stage flag for the skipped-past next-difficulty button, and sets a destination y of m_vInitPos.y
 * minus that page's InitPos.y. Init has to run first, because it fills in the unlock flags, the y
 * range in m_vMinMaxPosX and the unlocked-page count that the other methods read.
 */
using UnityEngine;
using System;

public class DifficultyMoverVertical : TDifficultyMover
{
	#region TDialogComponent

	public override void EvBtn (TDialog.InputData cInputData)
	{
		// Only the touch that owns the drag moves the pages; other touch IDs are ignored.
		if (m_nTouchID == cInputData.nID) {
			// The delta is taken in world space between this frame's and the previous screen
			// position, then flattened to y so the pages slide vertically only.
			m_vDeltaMove = cInputData.coCamera.ScreenToWorldPoint (cInputData.vPos) - cInputData.coCamera.ScreenToWorldPoint (m_vPrevPosition);
			m_vDeltaMove.x = 0;
			m_vDeltaMove.z = 0;
			
			Vector3 vResult = _Root.localPosition + m_vDeltaMove;
			// Lets the drag run _MinMaxDrag.x past either end of the unlocked range, giving a
			// little overscroll before release snaps back.
			vResult.y = Mathf.Clamp (vResult.y, m_vMinMaxPosX.x - _MinMaxDrag.x, m_vMinMaxPosX.y + _MinMaxDrag.x);
			_Root.localPosition = vResult;
			
			// Saving the screen position makes the next event's delta incremental rather than
			// cumulative.
			m_vPrevPosition = cInputData.vPos;
			m_vDestPosition = vResult;
		}
	}
	
	public override bool EvBtnUp (Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		bool bRet = base.EvBtnUp (coRay, nID, vPos, coCamera, performAction);
		if (bRet) {
			m_nPrevSelectedPage = m_nSelectedPage;
			// The sign of the last drag delta picks the direction: upward moves back one page,
			// clamped at 0, and downward moves forward only into an existing, unlocked page.
			if (m_vDeltaMove.y > 0) {
				// Prev Stage
				m_nSelectedPage = Mathf.Clamp (m_nSelectedPage - 1, 0, _Pages.Length - 1);
			} else if (m_vDeltaMove.y < 0) {
				// Next Stage
				if (m_nSelectedPage + 1 < _Pages.Length && _Pages [m_nSelectedPage + 1].Unlocked) {
					++m_nSelectedPage;
				}	
			} else {
				// With no drag delta, the nearest page comes from the root's fraction of the full
				// range, e.g. three unlocked pages, m_vMinMaxPosX.x of -10 and a root y of -6 give
				// round(2 * 0.6) = 1.
				m_nSelectedPage = Mathf.RoundToInt ((m_nNumUnlockedPages - 1) * Mathf.Abs (_Root.localPosition.y / m_vMinMaxPosX.x));
				m_nSelectedPage = Mathf.Clamp (m_nSelectedPage, 0, _Pages.Length - 1);
			}
			
			SetDifficulty ((EGameDifficulty)m_nSelectedPage);
			
			// Moving forward from a page turns off that page's next-difficulty button animation
			// and records the matching pressed flag, so Default sets the Hard flag and so on,
			// while leaving Nightmare records nothing.
			if (m_nPrevSelectedPage < m_nSelectedPage) {
				DisableAnimBtnNextDifficulty (m_nPrevSelectedPage);
				
				switch (m_nPrevSelectedPage) {
				case (int)EGameDifficulty.Default:
					m_StageData.BtnHardPressed = true; 
					break;
				case (int)EGameDifficulty.Hard:
					m_StageData.BtnInsinePressed = true;
					break;
				case (int)EGameDifficulty.Insane:
					m_StageData.BtnNightmarePressed = true;
					break;
				case (int)EGameDifficulty.Nightmare:
					break;	
				}
			}
			m_vDeltaMove = Vector3.zero;

			// Only y is retargeted here, and clearing the delta stops a stale direction from
			// affecting the next release.
			m_vDestPosition.y = m_vInitPos.y - _Pages [m_nSelectedPage].InitPos.y;
			enabled = true;	
							
			m_vPrevPosition = vPos;
		}
		return bRet;
	}
	
	#endregion 
		
	/// <summary>
	/// Jumps straight to a local position without animating: y is negated and clamped into the
	/// unlocked range, and the component is disabled.
	/// </summary>
	public void SetFocus (Vector3 vLocalPos)
	{
		vLocalPos.x = 0;
		vLocalPos.z = 0;
		vLocalPos.y *= -1;
		
		Vector3 vResult = _Root.localPosition;
		vResult.y = Mathf.Clamp (vLocalPos.y, m_vMinMaxPosX.x , m_vMinMaxPosX.y);
		_Root.localPosition = vResult;
		
		m_vDestPosition = vResult;
		enabled = false;
	}
	
	/// <summary>
	/// Selects a page by index, clamped to the page array but not checked against unlock state, and
	/// sets the full destination from m_vInitPos.
	/// </summary>
	public override void MoveTo (int nPage)
	{
		m_nPrevSelectedPage = m_nSelectedPage;
		nPage = Mathf.Clamp (nPage, 0, _Pages.Length - 1);
		m_nSelectedPage = nPage;
		
		SetDifficulty ((EGameDifficulty)m_nSelectedPage);
		
		if (m_nPrevSelectedPage < m_nSelectedPage) {
			DisableAnimBtnNextDifficulty (m_nPrevSelectedPage);
				
			switch (m_nPrevSelectedPage) {
			case (int)EGameDifficulty.Default:
				m_StageData.BtnHardPressed = true; 
				break;
			case (int)EGameDifficulty.Hard:
				m_StageData.BtnInsinePressed = true;
				break;
			case (int)EGameDifficulty.Insane:
				m_StageData.BtnNightmarePressed = true;
				break;
			case (int)EGameDifficulty.Nightmare:
				break;	
			}
		}	
		
		m_vDestPosition = m_vInitPos;
		m_vDeltaMove = Vector3.zero;
		m_vDestPosition.y = m_vInitPos.y - _Pages [m_nSelectedPage].InitPos.y;
		m_vPrevPosition = Vector3.zero;
		
		enabled = true;
	}
	
	/// <summary>
	/// Unlike SetFocus, this only sets the clamped destination and enables the component, leaving
	/// the current position unchanged.
	/// </summary>
	public void MoveTo (Vector3 vLocalPos)
	{
		vLocalPos.x = 0;
		vLocalPos.z = 0;
		vLocalPos.y *= -1;
		
		Vector3 vResult = _Root.localPosition;
		vResult.y = Mathf.Clamp (vLocalPos.y, m_vMinMaxPosX.x , m_vMinMaxPosX.y);
	
		m_vDestPosition = vResult;
		enabled = true;
	}
	
	public override void Init (StageData cStageData, EGameDifficulty eGameDifficulty) {
		m_StageData = cStageData;
		m_nSelectedStageIndex = cStageData.SelectedStageIndex;
		m_vDeltaMove = Vector3.zero;
		m_nNumUnlockedPages = 1;
		enabled = false;

		// Indexes 0 to 3 directly, so _Pages needs at least four entries; page 0 is always
		// unlocked.
		_Pages [0].Unlocked = true;
		_Pages [1].Unlocked = m_StageData.HardUnlocked;
		_Pages [2].Unlocked = m_StageData.InsineUnlocked;
		_Pages [3].Unlocked = m_StageData.NightmareUnlocked;
		
		for (int i=0; i<_Pages.Length; ++i) {
			if (_Pages [i]._BtnNextDifficulty) {
				_Pages [i]._BtnNextDifficulty.animation.Stop ();
				_Pages [i]._BtnNextDifficulty.transform.localScale = Vector3.one;
				_Pages [i].ShowFxBtnNextDifficulty (false);
			}
		}
		
		// The range starts collapsed at the initial y; each unlocked page below lowers the minimum
		// to m_vInitPos.y minus that page's InitPos.y, so the last unlocked one sets the bound.
		m_vMinMaxPosX.y = m_vInitPos.y;
		m_vMinMaxPosX.x = m_vInitPos.y;
		
		_Pages [0].InitMissions (m_StageData, EGameDifficulty.Default);
		_Pages [0]._BtnNextDifficulty.gameObject.SetActive (m_StageData.HardUnlocked);
		if (m_StageData.HardUnlocked) {	
			m_nNumUnlockedPages = 2;
			m_vMinMaxPosX.x = m_vInitPos.y - _Pages [1].InitPos.y;
			_Pages [1].InitMissions (m_StageData, EGameDifficulty.Hard);
			_Pages [1]._BtnNextDifficulty.gameObject.SetActive (m_StageData.InsineUnlocked);
		}
		
		if (m_StageData.InsineUnlocked) {
			m_nNumUnlockedPages = 3;
			m_vMinMaxPosX.x = m_vInitPos.y - _Pages [2].InitPos.y;
			_Pages [2].InitMissions (m_StageData, EGameDifficulty.Insane);
			_Pages [2]._BtnNextDifficulty.gameObject.SetActive (m_StageData.NightmareUnlocked);
		}
		
		if (m_StageData.NightmareUnlocked) {
			m_nNumUnlockedPages = 4;
			m_vMinMaxPosX.x = m_vInitPos.y - _Pages [3].InitPos.y;
			_Pages [3].InitMissions (m_StageData, EGameDifficulty.Nightmare);
		}
		
		m_nSelectedPage = (int)eGameDifficulty;
		for (int i = 0; i < _Pages.Length; ++i)
			_Pages [i].Selected = i == m_nSelectedPage;
		
		// Arranges the page dots symmetrically around zero; with four pages they sit at -1.5,
		// -0.5, 0.5 and 1.5 times _DotDist_for_3, and a single page hides its dot.
		switch (m_nNumUnlockedPages) {
		case 1:
			_Pages [0]._BtnDotSelectPage.Visible = false;
			break;
		case 2: 
			_Pages [0]._DotRoot.localPosition = new Vector3 (-_DotDist_for_2, 0, 0);
			_Pages [1]._DotRoot.localPosition = new Vector3 (_DotDist_for_2, 0, 0);
			break;
		case 3:
			_Pages [0]._DotRoot.localPosition = new Vector3 (-_DotDist_for_3, 0, 0);
			_Pages [1]._DotRoot.localPosition = new Vector3 (0, 0, 0);
			_Pages [2]._DotRoot.localPosition = new Vector3 (_DotDist_for_3, 0, 0);
			break;
		case 4:
			_Pages [0]._DotRoot.localPosition = new Vector3 (-1.5f * _DotDist_for_3, 0, 0);
			_Pages [1]._DotRoot.localPosition = new Vector3 (-0.5f * _DotDist_for_3, 0, 0);
			_Pages [2]._DotRoot.localPosition = new Vector3 (0.5f * _DotDist_for_3, 0, 0);
			_Pages [3]._DotRoot.localPosition = new Vector3 (1.5f * _DotDist_for_3, 0, 0);
			break;
		}
		
		// Places the root at the selected page immediately, with no animation.
		_Root.localPosition = m_vInitPos - _Pages [m_nSelectedPage].InitPos;
	}
	
	public override void MoveToNextPage ()
	{
		// Advances only when a next page exists and is unlocked, recording the pressed flag for
		// the page being left.
		if (m_nSelectedPage + 1 < _Pages.Length && _Pages [m_nSelectedPage + 1].Unlocked) {
			DisableAnimBtnNextDifficulty (m_nSelectedPage);
			
			switch (m_nSelectedPage) {
			case (int)EGameDifficulty.Default:
				m_StageData.BtnHardPressed = true; 
				break;
			case (int)EGameDifficulty.Hard:
				m_StageData.BtnInsinePressed = true;
				break;
			case (int)EGameDifficulty.Insane:
				m_StageData.BtnNightmarePressed = true;
				break;
			case (int)EGameDifficulty.Nightmare:
				break;	
			}
			
			_Pages [m_nPrevSelectedPage].Selected = false;
			_Pages [m_nSelectedPage].Selected = true;
			
			m_nPrevSelectedPage = m_nSelectedPage;
			++m_nSelectedPage;
			m_vDeltaMove = Vector3.zero;
	
			m_vDestPosition = m_vInitPos;
			m_vDestPosition.y = m_vInitPos.y - _Pages [m_nSelectedPage].InitPos.y;
	
			SetDifficulty ((EGameDifficulty)m_nSelectedPage);
			enabled = true;		
		}
	}
	
	public override void MoveToPrevPage ()
	{
		// Going back needs no unlock check, since every earlier page was unlocked first.
		if (m_nSelectedPage > 0) {		
			_Pages [m_nPrevSelectedPage].Selected = false;
			_Pages [m_nSelectedPage].Selected = true;
			
			m_nPrevSelectedPage = m_nSelectedPage;
			--m_nSelectedPage;
			m_vDeltaMove = Vector3.zero;
			
			m_vDestPosition = m_vInitPos;
			m_vDestPosition.y = m_vInitPos.y - _Pages [m_nSelectedPage].InitPos.y;
			
			SetDifficulty ((EGameDifficulty)m_nSelectedPage);
			enabled = true;
		}
	}
	
	#region For Editor
	/// <summary>
	/// Editor helper that rebuilds mission details for the first three pages from children named
	/// Mission1 to Mission4; a missing child leaves its slot null, and the status icon is the
	/// text's first child renderer.
	/// </summary>
	[ContextMenu ("Init Data")]
	public void InitData ()
	{
		for (int i=0; i<3; ++i) {
			_Pages [i]._MissionsDetails = new MissionData[ 4 ];
			
			for (int k=0; k<4; ++k) {
				if (_Pages [i]._Root.FindChild ("Mission" + (k + 1))) {
					_Pages [i]._MissionsDetails [k] = new MissionData ();
					_Pages [i]._MissionsDetails [k]._Description = _Pages [i]._Root.FindChild ("Mission" + (k + 1)).GetComponent<TextMesh> ();
					_Pages [i]._MissionsDetails [k]._StatusIcon = _Pages [i]._MissionsDetails [k]._Description.transform.GetChild (0).renderer;
				}
			}
		}
	}
	#endregion
}
