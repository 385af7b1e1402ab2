/*
 * Slides a row of difficulty pages left and right under a root transform and settles on one page.
 * EvBtn follows a drag for the tracked touch ID. EvBtnUp chooses a page from the drag direction or
 * the resting position, applies its difficulty and sets m_vDestPosition. The MoveTo overloads and
 * the MoveToNextPage and MoveToPrevPage methods do the same through code. Init must run first: it
 * reads unlock flags from the stage data to set which pages are reachable, the left drag limit and
 * the page dot layout.
 */
using UnityEngine; 

/// <summary>
/// 계속하기 하급/중급/상급/지옥 UI의 좌우 이동 클래스
/// </summary>
public class DifficultyMoverHorizontal : TDifficultyMover
{
	public override void EvBtn(TDialog.InputData cInputData)
	{	
		if (m_nTouchID == cInputData.nID)
		{
			// Converts both screen points through the same camera, so the delta is in world units;
			// only x is kept below.
			m_vDeltaMove = cInputData.coCamera.ScreenToWorldPoint(cInputData.vPos) - cInputData.coCamera.ScreenToWorldPoint(m_vPrevPosition);
			m_vDeltaMove.y = 0f;
			m_vDeltaMove.z = 0f;
			
			Vector3 vNewPos = (_Root.localPosition + m_vDeltaMove);	
			// The limits are widened by _MinMaxDrag.x so a drag can overshoot past the first or
			// last reachable page; the other placement methods clamp without this margin.
			vNewPos.x = Mathf.Clamp(vNewPos.x, m_vMinMaxPosX.x - _MinMaxDrag.x, m_vMinMaxPosX.y + _MinMaxDrag.x);
					
			_Root.localPosition = vNewPos;
			
			// Storing the current point makes the next call's delta incremental rather than
			// cumulative from the touch start.
			m_vPrevPosition = cInputData.vPos;
			m_vDestPosition = vNewPos;						
		}
	}
	//////////////////////////////////////////////////////////////////////////
	public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent,int,Camera> performAction)
	{
		// Page selection runs only when the base class reports that it handled this release.
		bool bRes = base.EvBtnUp(coRay, nID, vPos, coCamera, performAction);
		if (bRes)
		{
			m_nPrevSelectedPage 	= m_nSelectedPage;
			// A rightward last step goes back one page. A leftward step advances only into an
			// unlocked page. Zero motion falls back to the page nearest the root's position.
			if (m_vDeltaMove.x > 0f)
			{
				m_nSelectedPage = Mathf.Clamp(m_nSelectedPage - 1, 0, _Pages.Length-1);
			}
			else if (m_vDeltaMove.x < 0f)
			{
				if ((m_nSelectedPage + 1 < _Pages.Length) && (_Pages[m_nSelectedPage + 1].Unlocked))
				{
					m_nSelectedPage++;
				}
			}
			else
			{
				// Maps the position onto the unlocked pages by its fraction of the left limit.
				// With 4 unlocked pages, a limit of -6 and root x of -4, this gives round(3 *
				// 0.667) = 2.
				m_nSelectedPage = Mathf.RoundToInt((m_nNumUnlockedPages - 1) * Mathf.Abs(_Root.localPosition.x/m_vMinMaxPosX.x));
				m_nSelectedPage = Mathf.Clamp(m_nSelectedPage, 0, _Pages.Length-1);
			}	
			
			SetDifficulty((EGameDifficulty)m_nSelectedPage);					
			
			// Moving forward counts as pressing the previous page's next-difficulty button. Page 0
			// records Hard, page 1 records Insine and page 2 records Nightmare.
			if (m_nPrevSelectedPage < m_nSelectedPage)
			{	
				DisableAnimBtnNextDifficulty(m_nPrevSelectedPage);
				switch (m_nPrevSelectedPage) {
				case 0:	m_StageData.BtnHardPressed = true;
						break;
				case 1: m_StageData.BtnInsinePressed = true;
						break;
				case 2: m_StageData.BtnNightmarePressed = true;
						break;
				default:
					break;
				}			
			}
			m_vDeltaMove = Vector3.zero;
			// The destination is the root offset that lines the selected page's InitPos up with
			// m_vInitPos.
			m_vDestPosition.x = m_vInitPos.x - _Pages[m_nSelectedPage].InitPos.x;
			enabled = true;
			m_vPrevPosition = vPos;
		}
		return bRes;
	}	
	//////////////////////////////////////////////////////////////////////////
	public void SetFocus(Vector3 vLocalPos)
	{				
		vLocalPos.y = 0f;
		vLocalPos.z = 0f;	
		// The root moves opposite to the content, so a content offset of +3 becomes a root x of
		// -3.
		vLocalPos.x *= -1f;
		
		Vector3 vNewPos = (_Root.localPosition);	
		vNewPos.x = Mathf.Clamp(vLocalPos.x, m_vMinMaxPosX.x, m_vMinMaxPosX.y);
		_Root.localPosition = vNewPos;
		
		m_vDestPosition = vNewPos;
		// The position is applied at once, and disabling the component leaves no destination to
		// move toward.
		enabled = false;
	}
	//////////////////////////////////////////////////////////////////////////
	public override void MoveTo(int nPage)
	{	
		m_nPrevSelectedPage = m_nSelectedPage;
		// The page index is clamped to the array, but its unlock state is not checked here.
		nPage = Mathf.Clamp(nPage, 0, _Pages.Length-1);
		m_nSelectedPage = nPage;
		
		SetDifficulty((EGameDifficulty)m_nSelectedPage);
		
		if (m_nPrevSelectedPage < m_nSelectedPage)
		{	
			DisableAnimBtnNextDifficulty(m_nPrevSelectedPage);
			switch (m_nPrevSelectedPage) {
			case 0:	m_StageData.BtnHardPressed = true;
					break;
			case 1: m_StageData.BtnInsinePressed = true;
					break;
			case 2: m_StageData.BtnNightmarePressed = true;
					break;
			default:
				break;
			}			
		}
		m_vDestPosition = m_vInitPos;
		m_vDeltaMove = Vector3.zero;
		m_vDestPosition.x = m_vInitPos.x - _Pages[m_nSelectedPage].InitPos.x;	
		
		m_vPrevPosition = Vector3.zero;
		
		enabled = true;		
	}
	//////////////////////////////////////////////////////////////////////////
	public void MoveTo(Vector3 vLocalPos)
	{				
		vLocalPos.y = 0f;
		vLocalPos.z = 0f;
		vLocalPos.x *= -1f;
				
		// Unlike SetFocus, only the destination is set, and enabling the component lets the root
		// move toward it.
		Vector3 vNewPos = (_Root.localPosition);	
		vNewPos.x = Mathf.Clamp(vLocalPos.x, m_vMinMaxPosX.x, m_vMinMaxPosX.y);
		m_vDestPosition = vNewPos;
		
		enabled = true;
	}
	//////////////////////////////////////////////////////////////////////////
	public override void Init(StageData cStageData, EGameDifficulty eGameDifficulty)
	{
		m_StageData = cStageData;
		m_nSelectedStageIndex = cStageData.SelectedStageIndex;
		m_vDeltaMove = Vector3.zero;
		// Each later unlock flag overwrites the count and pushes the left limit out to that page's
		// offset.
		m_nNumUnlockedPages = 1;
		enabled = false;
		// Init indexes pages 0 to 3 directly, so _Pages needs at least four entries.
		_Pages[0].Unlocked = true;
		_Pages[1].Unlocked = m_StageData.HardUnlocked;
		_Pages[2].Unlocked = m_StageData.InsineUnlocked;
		_Pages[3].Unlocked = m_StageData.NightmareUnlocked;
		for (int a = 0; a < _Pages.Length; a++)
		{
			// Unity's object truth test skips pages without a next-difficulty button.
			if (_Pages[a]._BtnNextDifficulty)
			{
				_Pages[a]._BtnNextDifficulty.animation.Stop();
				_Pages[a]._BtnNextDifficulty.transform.localScale = Vector3.one;
				_Pages[a].ShowFxBtnNextDifficulty(false);
			}
		}
		m_vMinMaxPosX.x = m_vInitPos.x;
		_Pages[0].InitMissions(m_StageData, EGameDifficulty.Default);	
		_Pages[0]._BtnNextDifficulty.gameObject.SetActive(m_StageData.HardUnlocked);		
		if (m_StageData.HardUnlocked)
		{
			m_nNumUnlockedPages = 2;
			m_vMinMaxPosX.x = m_vInitPos.x - _Pages[1].InitPos.x;
			_Pages[1].InitMissions(m_StageData, EGameDifficulty.Hard);
			_Pages[1]._BtnNextDifficulty.gameObject.SetActive(m_StageData.InsineUnlocked);	
		}
		if (m_StageData.InsineUnlocked)
		{
			m_nNumUnlockedPages = 3;
			m_vMinMaxPosX.x = m_vInitPos.x - _Pages[2].InitPos.x;
			_Pages[2].InitMissions(m_StageData, EGameDifficulty.Insane);
			_Pages[2]._BtnNextDifficulty.gameObject.SetActive(m_StageData.NightmareUnlocked);	
		}		
		if (m_StageData.NightmareUnlocked)
		{
			m_nNumUnlockedPages = 4;
			m_vMinMaxPosX.x = m_vInitPos.x - _Pages[3].InitPos.x;
			_Pages[3].InitMissions(m_StageData, EGameDifficulty.Nightmare);
		}	
		// The page index is the enum's numeric value, so page order must match EGameDifficulty
		// order.
		m_nSelectedPage = (int)eGameDifficulty;
		for (int a = 0 ; a < _Pages.Length; a++)
		{
			_Pages[a].Selected = (a == m_nSelectedPage);
		}		
		// Dots are centred on zero. Four pages sit at -1.5, -0.5, 0.5 and 1.5 spacings, and a
		// single page hides its dot.
		switch (m_nNumUnlockedPages) {			
		case 1: _Pages[0]._BtnDotSelectPage.Visible = false;	
				break;
		case 2:	_Pages[0]._DotRoot.localPosition = new Vector3(-_DotDist_for_2, 0f, 0f);
				_Pages[1]._DotRoot.localPosition = new Vector3(_DotDist_for_2, 0f, 0f);
				break;
		case 3:	_Pages[0]._DotRoot.localPosition = new Vector3(-_DotDist_for_3, 0f, 0f);
				_Pages[1]._DotRoot.localPosition = new Vector3(0f, 0f, 0f);
				_Pages[2]._DotRoot.localPosition = new Vector3(_DotDist_for_3, 0f, 0f);
				break;
		case 4:	_Pages[0]._DotRoot.localPosition = new Vector3(-1.5f * _DotDist_for_3, 0f, 0f);
				_Pages[1]._DotRoot.localPosition = new Vector3(-0.5f * _DotDist_for_3, 0f, 0f);
				_Pages[2]._DotRoot.localPosition = new Vector3(0.5f * _DotDist_for_3, 0f, 0f);
				_Pages[3]._DotRoot.localPosition = new Vector3(1.5f * _DotDist_for_3, 0f, 0f);
				break;
		default:
			break;
		}	
		// The root snaps immediately rather than moving, because Init leaves the component
		// disabled.
		_Root.localPosition = m_vInitPos - _Pages[m_nSelectedPage].InitPos;
		
	}	
	//////////////////////////////////////////////////////////////////////////
	public override void MoveToNextPage()
	{
		if (m_nSelectedPage + 1 < _Pages.Length && _Pages[m_nSelectedPage + 1].Unlocked)
		{
			DisableAnimBtnNextDifficulty(m_nSelectedPage);
			switch (m_nSelectedPage) {
			case 0:	m_StageData.BtnHardPressed = true;
					break;
			case 1: m_StageData.BtnInsinePressed = true;
					break;
			case 2: m_StageData.BtnNightmarePressed = true;
					break;
			default:
				break;
			}   			
			
			// The Selected flags are updated from the indices as they stand before the page index
			// changes.
			_Pages[m_nPrevSelectedPage].Selected = false;
			_Pages[m_nSelectedPage].Selected = true;			
			m_nPrevSelectedPage = m_nSelectedPage;
			m_nSelectedPage++;			
			m_vDeltaMove = Vector3.zero;
			m_vDestPosition = m_vInitPos;
			m_vDestPosition.x = m_vInitPos.x - _Pages[m_nSelectedPage].InitPos.x;	
			SetDifficulty((EGameDifficulty)m_nSelectedPage);
			enabled = true;
		}
	}
	//////////////////////////////////////////////////////////////////////////
	public override void MoveToPrevPage()
	{
		if (m_nSelectedPage > 0)
		{
			// Going back has no unlock check because every lower page was reachable.
			_Pages[m_nPrevSelectedPage].Selected = false;
			_Pages[m_nSelectedPage].Selected = true;			
			m_nPrevSelectedPage = m_nSelectedPage;
			m_nSelectedPage--;
			m_vDeltaMove = Vector3.zero;
			m_vDestPosition = m_vInitPos;
			m_vDestPosition.x = m_vInitPos.x - _Pages[m_nSelectedPage].InitPos.x;
			SetDifficulty((EGameDifficulty)m_nSelectedPage);
			enabled = true;
		}
	}		
	
	/// <summary>
	/// The Unity inspector's context menu can run this to rebuild mission references from the scene
	/// hierarchy.
	/// </summary>
	[ContextMenu("Init Data")]
	public void InitData()
	{
		// Only the first three pages are filled. Each page gets four slots, and a slot stays null
		// when no child named Mission1 to Mission4 exists.
		for (int a = 0; a < 3; a++)
		{
			_Pages[a]._MissionsDetails = new MissionData[4];
			for (int b = 0; b < 4; b++)
			{
				if(_Pages[a]._Root.FindChild("Mission"+(b+1)))
				{
					_Pages[a]._MissionsDetails[b] = new MissionData();
					_Pages[a]._MissionsDetails[b]._Description = _Pages[a]._Root.FindChild("Mission"+(b+1)).GetComponent<TextMesh>();
					// The status icon is taken from the renderer of the description's first child,
					// so each mission text needs at least one child.
					_Pages[a]._MissionsDetails[b]._StatusIcon = _Pages[a]._MissionsDetails[b]._Description.transform.GetChild(0).renderer;
				}
			}
		}	
	}
}
