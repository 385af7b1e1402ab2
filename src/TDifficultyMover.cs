/*
 * Difficulty-selection strip for a stage. Each PageData is one difficulty page that lists the
 * stage's missions with completion colors, a score multiplier and a button leading to the next
 * difficulty, and all pages hang under a shared _Root that slides along one axis. A page's index
 * matches its difficulty cast to int, and the Easy, Hard and Insane branches use pages 0, 1 and 2
 * directly. Update eases _Root toward m_vDestPosition, moves the lit dot once close, and disables
 * itself on arrival; EvBtnDown freezes that motion. Page movement and per-stage setup are empty
 * virtual methods for subclasses, which rely on Awake having run PageData.Init on every page.
 */
using UnityEngine;
using System;

public class TDifficultyMover : TDialogComponent 
{
	[Serializable]
	public class MissionData
	{
		public TextMesh			_Description;
		public Renderer			_StatusIcon;
		[HideInInspector]
		public Material			_MaterialMissionNotCompleted;
		[HideInInspector] 
		public	GameObject		_FxMissionJustCompleted;
		
		public void EnableParticlesMissionJustCompleted(bool bEnabled)
		{
			// Needs the effect instance created by Init; enabling it also plays the effect
			// object's AudioSource.
			_FxMissionJustCompleted.SetActive(bEnabled);
			
			if(bEnabled)
				_FxMissionJustCompleted.audio.Play();
		}
	}
	
	[Serializable]
	public class PageData
	{
		public Transform				_Root;
		public DialogFadeInOut			_Fade;
		public AudioSource				_AudioSource;
		public Renderer []				_Icon;
		public GameObject				_IconStarsMultipier;
		public TextMesh					_TextDifficultyName;
		public TextMesh					_TextMultipier;
		public GameObject				_FxBtnUnlocked;
		public Transform				_BtnNextDifficulty;
		public TButton					_BtnDotSelectPage;
		public Transform				_DotRoot;
		public GameObject[]				_DotOnOff;
		public Color					_ColorMissionCompleted = Color.white;
		public Color					_ColorMissionNotCompleted = Color.white;
		
		public MissionData []			_MissionsDetails;

		public float					_DotPitch = 1.0f;
		
		
		private bool			m_bUnlocked;
		/// <summary>
		/// The original multiplier text, reused as the string.Format pattern in InitMissions.
		/// </summary>
		private string			m_strInitTextMultiplier;
		
		private Vector3			m_vInitPos;
		
		/// <summary>
		/// Current effect instance on the next-difficulty button; each show replaces it.
		/// </summary>
		private GameObject		m_GOFxBtnNextUnlocked;
		
		public bool				Unlocked
		{
			get	{	return m_bUnlocked;		}
			set	
			{
				// Also hides the page root and its dot button, so a locked page is neither drawn
				// nor selectable.
				m_bUnlocked = value;
				_Root.gameObject.SetActive(value);
				_BtnDotSelectPage.Visible = value;
			}
		}
		
		public bool Selected
		{ 
			set 
			{
				// _DotOnOff needs at least two entries: index 0 is the lit dot and index 1 the
				// unlit one.
				_DotOnOff[0]	.SetActive( value);
				_DotOnOff[1]	.SetActive(!value);
			}
		}
		
		public Vector3	InitPos	{ 	get {return m_vInitPos;	}	}
		
		public void Init(Transform coParent, GameObject _FxJustCompleted)
		{
			m_vInitPos				=	_Root.localPosition;


			m_strInitTextMultiplier	=	_TextMultipier.text;
			for(int a=0; a<_MissionsDetails.Length; ++a)
			{
				// The icon material present at start is kept as the not-completed look, so later
				// swaps can restore it.
				_MissionsDetails[a]._MaterialMissionNotCompleted = _MissionsDetails[a]._StatusIcon.material;		
			}		
			
			for(int j = 0; j < _MissionsDetails.Length; j++)
			{
				// Each row gets its own effect instance. It is placed at the status icon, offset
				// by the prefab's own position, starts hidden, and is parented to coParent so it
				// moves with the strip.
				_MissionsDetails[j]._FxMissionJustCompleted = 
					Instantiate(_FxJustCompleted, 
							_MissionsDetails[j]._StatusIcon.transform.position + _FxJustCompleted.transform.position,
  							Quaternion.identity) as GameObject;
				_MissionsDetails[j].EnableParticlesMissionJustCompleted(false);
				
				_MissionsDetails[j]._FxMissionJustCompleted.transform.parent = coParent;
			}
		}
		
		public void Move(Vector3	vDelta)
		{
			// Locked pages stay where they are.
			if(m_bUnlocked)
				_Root.localPosition	+=	vDelta;
		}
		
		public void Reset()
		{
			_Root.localPosition	=	m_vInitPos;
		}
		
		public void InitMissions(StageData cStageData, EGameDifficulty	eDifficulty)
		{
			MissionsManager.LevelMissionsContainer	coMissionsContainer;
			coMissionsContainer	= MissionsManager.singleton.GetMissionsContainer(
				cStageData.SelectedStageIndex, 
				GameSettings.SelectedStageType);
			
			
			bool allMissionsCompleted = true;
			
			for(int a=0; a<_MissionsDetails.Length; ++a)
			{
				// Rows beyond the stage's mission count are hidden and do not affect
				// allMissionsCompleted.
				if(a < coMissionsContainer._Missions.Length)
				{
					_MissionsDetails[a]._Description.gameObject.SetActive(true);
					
					_MissionsDetails[a]._Description.text	=	coMissionsContainer._Missions[a].Description;
					// A just-completed mission is drawn here as not completed;
					// ShowMedalJustCompleted later switches it over with its effect. Example:
					// three rows and two missions, with mission 0 done earlier and mission 1 just
					// done, gives row 0 completed, row 1 not completed, row 2 hidden, and perfect
					// off.
					if(cStageData.IsMissionCompleted(a, eDifficulty)	&& 	!cStageData.IsMissionJustCompleted(a, eDifficulty))
					{
						Util.SetTextColorKeepAlpha(_MissionsDetails[a]._Description, _ColorMissionCompleted);
						Util.SetMaterialKeepAlpha(_MissionsDetails[a]._StatusIcon, coMissionsContainer._Missions[a]._MaterialIconMissionCompleted);
					}
					else 
					{
						allMissionsCompleted = false;
						
						Util.SetTextColorKeepAlpha(_MissionsDetails[a]._Description, _ColorMissionNotCompleted);
						Util.SetMaterialKeepAlpha(_MissionsDetails[a]._StatusIcon, _MissionsDetails[a]._MaterialMissionNotCompleted);
					}
				}
				else
				{
					_MissionsDetails[a]._Description.gameObject.SetActive(false);
				}
			}
			// Init must have stored the pattern first. Example: a stored text of "x{0}" with
			// multiplier 2 becomes "x2".
			_TextMultipier.text		=	string.Format(m_strInitTextMultiplier, cStageData.GetMultiplier(eDifficulty));
			
			// On the Easy page, the icons, name and star multiplier appear only once Hard is
			// unlocked; other pages always show them.
			if(eDifficulty == EGameDifficulty.Easy)
			{
				for(int a = 0; a < _Icon.Length; a++)
				{
					_Icon[a].gameObject.SetActive(cStageData.HardUnlocked);
				}
				_TextDifficultyName.gameObject.SetActive(cStageData.HardUnlocked);
				
				_IconStarsMultipier.SetActive(cStageData.HardUnlocked);
			} 
			else 
			{
				for(int a = 0; a < _Icon.Length; a++)
				{
					_Icon[a].gameObject.SetActive(true);
				}
				_TextDifficultyName.gameObject.SetActive(true);
				
				_IconStarsMultipier.SetActive(true);
			}
			
			// With zero missions every row is hidden, allMissionsCompleted stays true, and the
			// page is marked perfect.
			SetIconDifficultyPerfect(allMissionsCompleted);
		}
		
		/// <summary>
		/// Tints the difficulty icons and name through Util helpers that keep the current alpha.
		/// </summary>
		public void SetIconDifficultyPerfect(bool bPerfect)
		{
			if(bPerfect)
			{
				for(int i = 0; i < _Icon.Length; i++)
					Util.SetMaterialColorKeepAlpha(_Icon[i].material, _ColorMissionCompleted);

				Util.SetTextColorKeepAlpha(_TextDifficultyName, _ColorMissionCompleted);
			}
			else
			{
				for(int i = 0; i < _Icon.Length; i++)
					Util.SetMaterialColorKeepAlpha(_Icon[i].material, _ColorMissionNotCompleted);
				
				Util.SetTextColorKeepAlpha(_TextDifficultyName, _ColorMissionNotCompleted);
			}
		}

		public void PlaySfxJustUnlocked()
		{
			if(_AudioSource)
			{
				_AudioSource.Play();
			}
		}
		
		public void DisableFxJustCompleted()
		{
			for(int a=0; a<_MissionsDetails.Length; ++a)
				_MissionsDetails[a].EnableParticlesMissionJustCompleted(false);		
		}
		
		public void ShowFxBtnNextDifficulty(bool bVisible)
		{
			if( bVisible )
			{
				// Any earlier instance is destroyed before a fresh one is made, so at most one
				// effect sits on the button.
				if(m_GOFxBtnNextUnlocked)
				{
					Destroy(m_GOFxBtnNextUnlocked);
				}
				
				m_GOFxBtnNextUnlocked = Instantiate(_FxBtnUnlocked) as GameObject;
				// The effect is parented first, then moved onto the button's world position.
				m_GOFxBtnNextUnlocked.transform.parent	=	_BtnNextDifficulty.transform;
				m_GOFxBtnNextUnlocked.transform.position = _BtnNextDifficulty.transform.position;
			}
			else if(m_GOFxBtnNextUnlocked)
			{
				// Hiding only deactivates the instance; it stays until the next show replaces it.
				m_GOFxBtnNextUnlocked.SetActive(bVisible);
			}
			
			if(bVisible == false)
			{
				// Also stops the button's animation and resets its scale to one, in case it
				// stopped at another scale.
				_BtnNextDifficulty.animation.Stop();
				_BtnNextDifficulty.transform.localScale =  Vector3.one;
			}
		}
		
		public bool ShowMedalJustCompleted(StageData cStageData, int nSelectedStageIndex)
		{
			MissionsManager.LevelMissionsContainer	coMissionsContainer	=
				MissionsManager.singleton.GetMissionsContainer(
					nSelectedStageIndex, GameSettings.SelectedStageType);
			
			// With no missions for the stage there is nothing to reveal.
			if(coMissionsContainer == null)
				return false;
			
			for(int a=0; a<_MissionsDetails.Length; ++a)
			{
				// Reveals at most one mission per call: the first just-completed row turns
				// completed, its flag is cleared and its effect starts, so repeated calls step
				// through the rest. It reads GameSettings.SelectedDifficulty, not this page's own
				// difficulty.
				if( a < coMissionsContainer._Missions.Length)
				if(cStageData.IsMissionJustCompleted(a, GameSettings.SelectedDifficulty))
				{
					Util.SetTextColorKeepAlpha(_MissionsDetails[a]._Description, _ColorMissionCompleted);
					Util.SetMaterialKeepAlpha(_MissionsDetails[a]._StatusIcon, coMissionsContainer._Missions[a]._MaterialIconMissionCompleted);
					
					cStageData.ClearJustCompleted(a, GameSettings.SelectedDifficulty);	
					
					_MissionsDetails[a]		.EnableParticlesMissionJustCompleted(true);
					
					return true;
				}
					
			}
			
			return false;
		}
	}
	
	public DialogFadeInOut	_DotsFadeInOut;
	
	public Vector2		_MinMaxDrag ;
	
	/// <summary>
	/// Easing rate for the Lerp in Update; the fraction of the gap covered each frame is _BackSpeed
	/// times deltaTime.
	/// </summary>
	public float		_BackSpeed					=	5.0f;
	public float		_SpeedMultiplierOnTouchUp	=	1.0f;
	public float		_DotDist_for_3				=	6.0f;
	public float		_DotDist_for_2				=	4.0f;
	/// <summary>
	/// Compared with a squared distance in Update, so 4 means within 2 units.
	/// </summary>
	public float		_SwitchDotDistance			=	4.0f;
	public float		_MinDistPosToStop			=	0.1f;	// Sqr distance
	public Transform	_Root;
	public GameObject	_FxMissionJustCompleted;
	
	public	PageData[]		_Pages;
	
	public event Action _EventEndShowing;
	public event Action _EventEndHiding;
	
	/// <summary>
	/// The getter reads only the selected page. The setter touches only unlocked pages and sets
	/// m_bIsActive, which gates EvBtnDown.
	/// </summary>
	public override bool	Visible	
	{ 
		get	{	return _Pages[m_nSelectedPage]._Fade.Visible;	}
		set 
		{ 
			for(int a=0; a<_Pages.Length; ++a)
			{
				if( _Pages[a].Unlocked )
					_Pages[a]._Fade.Visible = value;
			}
			
			
			m_bIsActive						=	value;
			_DotsFadeInOut		.Visible	=	value;
		}
	}
	
	protected bool			m_bIsActive;
	
	protected int			m_nSelectedStageIndex;
	
	protected int			m_nNumUnlockedPages		=	1;
	protected int			m_nPrevSelectedPage;
	/// <summary>
	/// Index of the page the strip is heading to; m_nPrevSelectedPage is the page whose dot is lit.
	/// </summary>
	protected int			m_nSelectedPage;
	
	protected Vector2		m_vMinMaxPosX;
	protected Vector3		m_vInitPos;
	/// <summary>
	/// Target position for the easing in Update.
	/// </summary>
	protected Vector3		m_vDestPosition;
	protected Vector3		m_vPrevPosition;
	protected Vector3		m_vDeltaMove;
	
	protected Camera		m_COGUICamera;
	
	protected StageData		m_StageData;
	
	protected override void Awake()
	{
		base.Awake();
		// Update stays off until something enables the component again.
		enabled				=	false;
		m_vInitPos			=	_Root.localPosition;
		
		// Init must run before InitMissions, which needs the stored multiplier pattern and
		// not-completed materials.
		for(int a=0; a<_Pages.Length; ++a)
			_Pages[a].Init(_Root, _FxMissionJustCompleted);
		
		// Only the first page's fade end events are forwarded, so that page finishing its fade
		// signals the whole strip.
		_Pages[0]._Fade._EvEndShowing	+=	EvEndShowing;
		_Pages[0]._Fade._EvEndHiding	+=	EvEndHiding;		
	}
	

	/// <summary>
	/// The sliding axis is x by default; subclasses can override these three methods to use another
	/// axis.
	/// </summary>
	protected virtual float GetChangingValue(ref Vector3 vValue)
	{
		return vValue.x;	
	}
	
	protected virtual void SetChangingValue(ref Vector3 vValue, float fValue)
	{
		vValue.x = fValue;
	}
	
	protected virtual void ClearNotChangingValue(ref Vector3 vValue)
	{
		vValue.y = 0.0f;
		vValue.z = 0.0f;		
	}
	
	private void Update()
	{
		// Exponential ease: with _BackSpeed 5 and deltaTime 0.02, the root covers 10% of the
		// remaining gap each frame. Lerp clamps a product above 1, so the root then jumps straight
		// to the target.
		_Root.localPosition	=	Vector3.Lerp(_Root.localPosition, m_vDestPosition, _BackSpeed * Time.deltaTime);
		
		float	fDistance = (m_vDestPosition - _Root.localPosition).sqrMagnitude;
		
		// The dot switches once the strip is near the target, not when it starts moving.
		if(m_nPrevSelectedPage != m_nSelectedPage && fDistance < _SwitchDotDistance)
		{
			_Pages[m_nPrevSelectedPage].Selected	= false;
			_Pages[m_nSelectedPage].Selected		= true;
			
			m_nPrevSelectedPage	=	m_nSelectedPage;
			
			if(audio)
			{
				// Each page's dot sound plays at that page's own pitch.
				audio.pitch = _Pages[m_nSelectedPage]._DotPitch;
				audio.Play();
			}
		}
		
		// Lerp alone only approaches the target, so the root snaps onto it within the threshold
		// and Update stops.
		if( fDistance < _MinDistPosToStop )
		{
			_Root.localPosition	=	m_vDestPosition;
			enabled				=	false;
		}
	}
	
	public virtual void MoveTo(int nPage)
	{}
	
	public virtual void MoveToNextPage()
	{}
	
	public virtual void MoveToPrevPage()
	{}
	
	public virtual void	Init(StageData cStageData, EGameDifficulty eGameDifficulty)
	{}
	
	protected	void	SetDifficulty(EGameDifficulty eDifficulty)
	{
		GameSettings.SelectedDifficulty	= eDifficulty;	
		// Persists the choice per stage. Example: stage index 3 stores under StageNamePrefix +
		// "_SelDif3".
		PlayerPrefsWrapper.SetInt(GameSettings.StageNamePrefix + "_SelDif" + m_nSelectedStageIndex, (int) GameSettings.SelectedDifficulty);	
	}
	
 	/// <summary>
 	/// Loops the next-difficulty button on the current difficulty's page when the next level is
 	/// unlocked but its button was never pressed. Otherwise it stops all three buttons, which needs
 	/// at least three pages. Returns whether a loop started.
 	/// </summary>
 	public virtual bool PlayAnimPressNextDifficulty(StageData cStageData, EGameDifficulty eDifficulty, bool bPlaySfx)
 	{
 		bool	bAnimatePlayed	=	false;
 		
 		if(eDifficulty == EGameDifficulty.Easy && cStageData.HardUnlocked && !cStageData.BtnHardPressed)
 		{
 			_Pages[0]._BtnNextDifficulty.animation.wrapMode = WrapMode.Loop;
 			_Pages[0]._BtnNextDifficulty.animation.Play();
 			_Pages[0].ShowFxBtnNextDifficulty(true);
 			
 			bAnimatePlayed = true;
 		}
 		else if(eDifficulty == EGameDifficulty.Hard && cStageData.InsineUnlocked && !cStageData.BtnInsinePressed)
 		{
 			_Pages[1]._BtnNextDifficulty.animation.wrapMode = WrapMode.Loop;
 			_Pages[1]._BtnNextDifficulty.animation.Play();
 			_Pages[1].ShowFxBtnNextDifficulty(true);
 			
 			bAnimatePlayed = true;
 		}
 		else if(eDifficulty == EGameDifficulty.Insane && cStageData.NightmareUnlocked && !cStageData.BtnNightmarePressed)
 		{
 			_Pages[2]._BtnNextDifficulty.animation.wrapMode = WrapMode.Loop;
 			_Pages[2]._BtnNextDifficulty.animation.Play();
 			_Pages[2].ShowFxBtnNextDifficulty(true);
 			
 			bAnimatePlayed = true;
 		}
		else // stop all animations
		{
			_Pages[0]._BtnNextDifficulty.animation.Stop();
			_Pages[0]._BtnNextDifficulty.transform.localScale =  Vector3.one;
			_Pages[0].ShowFxBtnNextDifficulty(false);
			
			_Pages[1]._BtnNextDifficulty.animation.Stop();
			_Pages[1]._BtnNextDifficulty.transform.localScale =  Vector3.one;
			_Pages[1].ShowFxBtnNextDifficulty(false);
			
			_Pages[2]._BtnNextDifficulty.animation.Stop();
			_Pages[2]._BtnNextDifficulty.transform.localScale =  Vector3.one;
			_Pages[2].ShowFxBtnNextDifficulty(false);
		}
		
		// if all missions are completed <- set perfect icons
		if(cStageData.AllMissionsCompleted(eDifficulty))
		{
			if(bPlaySfx)
				PlaySfxJustUnlocked(GameSettings.SelectedDifficulty);
			
 			_Pages[(int)eDifficulty].SetIconDifficultyPerfect(true);
		}
		
 		return bAnimatePlayed;
 	}
 	
 	public bool ShowMedalJustCompleted(StageData cStageData, int nSelectedStageIndex)
 	{
 		return _Pages[m_nSelectedPage].ShowMedalJustCompleted(cStageData, nSelectedStageIndex);	
 	}
 	public void PlaySfxJustUnlocked(EGameDifficulty eDifficulty)
 	{
 		_Pages[(int)eDifficulty].PlaySfxJustUnlocked();
 	}
 	
 	public void DisableFxJustCompleted()
 	{
 		for(int a=0; a<_Pages.Length; ++a)
			_Pages[a].DisableFxJustCompleted();	
 	}
 	
 	protected void DisableAnimBtnNextDifficulty(int nSelectedPage)
 	{
 		// Acts only on an existing page whose button animation is playing.
 		if(nSelectedPage < _Pages.Length && _Pages[nSelectedPage]._BtnNextDifficulty && _Pages[nSelectedPage]._BtnNextDifficulty.animation.isPlaying)
 		{
 			_Pages[nSelectedPage]._BtnNextDifficulty.animation.Stop();
			_Pages[nSelectedPage]._BtnNextDifficulty.transform.localScale =  Vector3.one;	
			_Pages[nSelectedPage].ShowFxBtnNextDifficulty(false);
 		}
 	}
 	
	/// <summary>
	/// Showing reveals only unlocked pages, but hiding reaches every page.
	/// </summary>
	public override void SetVisible(bool bVisible)
	{
		for(int a=0; a<_Pages.Length; ++a)
		{
			if( _Pages[a].Unlocked || !bVisible)
				_Pages[a]._Fade.SetVisible(bVisible);
			
		}
		
		_DotsFadeInOut.SetVisible(bVisible);
	}
	
	public void	EvEndShowingDetails(StageData cStageData)
	{
 		// Checks Hard, then Insane, then Nightmare, and starts at most one button animation.
 		// Nothing is stopped when none applies.
 		if(cStageData.HardUnlocked && !cStageData.BtnHardPressed)
		{
 			_Pages[0]._BtnNextDifficulty.animation.wrapMode	=	WrapMode.Loop;
 			_Pages[0]._BtnNextDifficulty.animation.Play();
 			_Pages[0].ShowFxBtnNextDifficulty(true);
 		}
		else if(cStageData.InsineUnlocked && !cStageData.BtnInsinePressed)
		{
 			_Pages[1]._BtnNextDifficulty.animation.wrapMode = WrapMode.Loop;
 			_Pages[1]._BtnNextDifficulty.animation.Play();
 			_Pages[1].ShowFxBtnNextDifficulty(true);
		}
		else if(cStageData.NightmareUnlocked && !cStageData.BtnNightmarePressed)
		{
 			_Pages[2]._BtnNextDifficulty.animation.wrapMode = WrapMode.Loop;
 			_Pages[2]._BtnNextDifficulty.animation.Play();
 			_Pages[2].ShowFxBtnNextDifficulty(true);
		}
	}
	
	public override bool	EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent,int,Camera> performAction)
	{
		// Base press handling runs only while the strip is active.
		bool bEvend	=	m_bIsActive && base.EvBtnDown(coRay, nID, vPos, coCamera, performAction);
		
		if(bEvend)
		{
			// Commits any pending dot switch at once, since Update is stopped below.
			if(m_nPrevSelectedPage!=m_nSelectedPage)
			{
				_Pages[m_nPrevSelectedPage]	.Selected	=	false;
				_Pages[m_nSelectedPage]		.Selected	=	true;
				m_nPrevSelectedPage=m_nSelectedPage;
			}
			
			m_vPrevPosition	=	vPos;
			
			// Setting the destination to the current position freezes the strip where the press
			// caught it.
			m_vDestPosition	=	_Root.localPosition;
			enabled			=	false;
			
		}
		
		return	bEvend;
	}
	
	/// <summary>
	/// The end of hiding is reported through _EventEndHiding; Awake wires this to page 0's fade.
	/// </summary>
	public override void EvEndHiding()
	{
		FireEventEndHiding();
	}
	
	protected void FireEventEndHiding()
	{
		if(_EventEndHiding != null)
			_EventEndHiding();
	}
	
	public override void EvEndShowing()
	{
		FireEventEndShowing();
	}
	
	protected void FireEventEndShowing()
	{
		if(_EventEndShowing != null)
			_EventEndShowing();
	}
}
