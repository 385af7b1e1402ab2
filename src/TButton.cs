/*
 * A push button for the dialog input system that tracks one touch at a time by its ID. It performs
 * its action on touch down, touch up or click, as _ReactionType selects. EvBtnDown captures a
 * touch whose ray hits the collider; EvBtnUp and EvBtnClick act only for that ID, and EvBtnUp
 * releases it. Along the way it swaps the pressed and released GameObjects, plays sounds through
 * PlayAudio, and starts or stops the touch-down particles. EventTouchDown and EventTouchUp report
 * whether the action ran. Gamepad input takes its own path, which skips the hit test and then
 * hands focus on.
 */
using UnityEngine;

public class TButton : TDialogComponent
{
    #region Editor Variables
    public	AudioSource	_AudioSource;
	public	AudioClip	_SfxOnTouchDown;
	public	AudioClip	_SfxOnTouchUp;
	public	AudioClip	_SfxOnTouchClick;
    public	AudioClip	_SfxOnPerformAction;
    /// <summary>
    /// When false, Start replaces _MinMaxPitch with the DialogManager default.
    /// </summary>
    public bool _OverridePitch = false;

    public GameObject _GameObjectOnTouchDown;
    public GameObject _GameObjectOnTouchUp;
    public GameObject _GameObjectDisabled;

    public ParticleSystem[] _FxOnTouchDown;

    public	float		_SfxVolume	    	= 1;
    /// <summary>
    /// Random pitch range per sound; the default (1, 1) always plays at pitch 1.
    /// </summary>
    public	Vector2		_MinMaxPitch	    = Vector2.one;

    public	bool		_ClearParticlesOnDisable	= true;
    #endregion

    #region Member Variables
    private bool m_bEnabled = true;
	#endregion

    #region Delegates
    public event System.Action<bool> EventTouchDown, EventTouchUp;
    #endregion

    #region Properties
    public override bool Enabled
    {
        get { return m_bEnabled; }
        set
        {
            // Acts only on a real change. It shows the disabled object, hides the pressed one,
            // shows the released one only when enabled, and drops any touch in progress.
            if (m_bEnabled != value)
            {
                m_bEnabled = value;

                if (_GameObjectDisabled)
                    _GameObjectDisabled.SetActive(!m_bEnabled);

                if (_GameObjectOnTouchDown)
                    _GameObjectOnTouchDown.SetActive(false);

                if (_GameObjectOnTouchUp)
                    _GameObjectOnTouchUp.SetActive(m_bEnabled);

                m_nTouchID = INVALID_TOUCH; 
            }
        }
    }

    /// <summary>
    /// True while a touch captured by EvBtnDown has not yet been released by EvBtnUp or dropped by
    /// Enabled.
    /// </summary>
    public bool IsPressed { get { return m_nTouchID != INVALID_TOUCH; } }
	#endregion
	
	#region Unity Methods
    protected virtual void OnDisable()
    {
        // Stops the touch-down particles, clearing live ones only if _ClearParticlesOnDisable is
        // set.
        EnableFxOnTouchDown(false, _ClearParticlesOnDisable);
    }

	protected override void Awake () 
	{
        base.Awake();

        IsSelected = false;
    }

	/// <summary>
	/// Fills each unset audio field from DialogManager; _SfxOnPerformAction has no default and
	/// stays empty if unset.
	/// </summary>
	protected virtual void Start()
	{
        if (!_AudioSource)
            _AudioSource = TSingleton<DialogManager>.singleton._DefaultAudioSource;
        if (!_SfxOnTouchDown)
            _SfxOnTouchDown = TSingleton<DialogManager>.singleton._DefaultSfxOnTouchDownActive;
        if (!_SfxOnTouchUp)
            _SfxOnTouchUp = TSingleton<DialogManager>.singleton._DefaultSfxOnTouchUpActive;
        if (!_SfxOnTouchClick)
            _SfxOnTouchClick = TSingleton<DialogManager>.singleton._DefaultSfxOnTouchClick;
        if (!_OverridePitch)
            _MinMaxPitch = TSingleton<DialogManager>.singleton._DefaultMinMaxPitch;
	}

    protected virtual void OnDestroy()
    {

    }
	#endregion

	#region Member Methods
	public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
	{
        // A second touch is refused while one is held. The method still returns true in that case,
        // because the result reflects whether any touch is tracked.
        if (m_nTouchID == INVALID_TOUCH && IsActive && m_bEnabled)
		{
			RaycastHit hit;
			
			if (_Collider.Raycast(coRay, out hit, Mathf.Infinity))
			{
                m_nTouchID = nID;

                if (Enabled)
                {
                    // The visual swap needs both objects; with only one assigned, neither changes.
                    if (_GameObjectOnTouchDown && _GameObjectOnTouchUp)
                    {
                        _GameObjectOnTouchDown.SetActive(true);
                        _GameObjectOnTouchUp.SetActive(false);
                    }
                }

                if (_ReactionType == TDialogComponent.EReactionType.OnTouchDown && performAction != null)
                {
                    performAction(this, nID, coCamera);

                    if (_SfxOnPerformAction)
                        PlayAudio(_SfxOnPerformAction);
                    else
                        PlayAudio(_SfxOnTouchDown);

                    // The argument tells listeners whether the action was performed on this press.
                    if (EventTouchDown != null)
                        EventTouchDown(true);
                }
                else
                {
                    PlayAudio(_SfxOnTouchDown);

                    if (EventTouchDown != null)
                        EventTouchDown(false);
                }

                EnableFxOnTouchDown(true);
			}
		}
		return m_nTouchID != INVALID_TOUCH;
	}
	
	public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
	{
		if (m_nTouchID == nID)
		{
			m_nTouchID = INVALID_TOUCH;
			
			RaycastHit hit;

            if (Enabled)
            {
                if (_GameObjectOnTouchDown && _GameObjectOnTouchUp)
                {
                    _GameObjectOnTouchDown.SetActive(false);
                    _GameObjectOnTouchUp.SetActive(true);
                }
            }

            // The touch is released wherever it ends, but an OnTouchUp action only runs if the
            // pointer is still over the collider, so sliding off cancels it.
            if (_ReactionType == TDialogComponent.EReactionType.OnTouchUp && performAction != null &&
				_Collider.Raycast(coRay, out hit, Mathf.Infinity))
			{
				performAction(this, nID, coCamera);

                if (_SfxOnPerformAction)
                    PlayAudio(_SfxOnPerformAction);
                else
				    PlayAudio(_SfxOnTouchUp);
				
				if (EventTouchUp!= null)
					EventTouchUp(true);
			}
			else
			{
                PlayAudio(_SfxOnTouchUp);
				
				if (EventTouchUp!= null)
					EventTouchUp(false);
			}

            EnableFxOnTouchDown(false);
            // True for the tracked touch even when no action ran.
            return true;
		}
		return false;
	}
	
	public override bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
	{
		// Needs the touch ID still tracked, so a click delivered after EvBtnUp for the same touch
		// is ignored.
		if (m_nTouchID == nID)
        {
            if (_ReactionType == TDialogComponent.EReactionType.OnClick && performAction != null)
            {
                performAction(this, nID, coCamera);

                if (_SfxOnPerformAction)
                    PlayAudio(_SfxOnPerformAction);
                else
					PlayAudio(_SfxOnTouchClick);
            }
			else
			{
				PlayAudio(_SfxOnTouchClick);
			}

            return true;
		}
        return false;
	}

	public override void EvGamePadSelected(bool bSelected)
	{
        // Gamepad highlight reuses the pressed and released objects.
        if (IsActive && m_bEnabled && Enabled)
        {
            if (_GameObjectOnTouchDown && _GameObjectOnTouchUp)
            {
                _GameObjectOnTouchDown.SetActive(bSelected);
                _GameObjectOnTouchUp.SetActive(!bSelected);
            }
        }
    }

    public override void EvGamePadBtnDown(System.Action<TDialogComponent, int, Camera> performAction = null)
    {
        // Skips the hit test and _ReactionType; any supplied action runs at once, with no touch ID
        // and no camera.
        if (Visible && IsActive && Enabled)
        {
            m_nTouchID = INVALID_TOUCH;

            if (performAction != null)
            {
                performAction(this, INVALID_TOUCH, null);

                if (_SfxOnPerformAction)
                    PlayAudio(_SfxOnPerformAction);
                else
					PlayAudio(_SfxOnTouchDown);

                if (EventTouchDown != null)
                    EventTouchDown(true);
            }
            else
            {
                PlayAudio(_SfxOnTouchDown);

                if (EventTouchDown != null)
                    EventTouchDown(false);
            }

            EnableFxOnTouchDown(true);

            // After the press, focus moves to the component set as _OnActionPerform.
            SetNextComponent(_PadData._OnActionPerform);
		}
	}

    void PlayAudio(AudioClip clip)
    {
        if (_AudioSource && clip)
        {
            _AudioSource.clip = clip;
            // Button volume scales the global SFX setting: 0.5 against a setting of 0.8 gives 0.4.
            _AudioSource.volume = _SfxVolume * GameSettings.SfxVolume;
            // Each play picks a new pitch, e.g. anywhere from 0.9 to 1.1 for a range of (0.9,
            // 1.1).
            _AudioSource.pitch = Random.Range(_MinMaxPitch.x, _MinMaxPitch.y);
            _AudioSource.Play();
        }
    }

    public void EnableFxOnTouchDown(bool bEnabled, bool bClear = false)
    {
        if (_FxOnTouchDown != null)
        {
            for (int ii = 0; ii < _FxOnTouchDown.Length; ++ii)
            {
                // Unassigned array slots are skipped.
                if (_FxOnTouchDown[ii])
                {
                    if (bEnabled)
                        _FxOnTouchDown[ii].Play();
                    else
                    {
                        _FxOnTouchDown[ii].Stop();

                        // Clearing removes particles already emitted; a plain Stop lets them
                        // finish.
                        if (bClear)
                            _FxOnTouchDown[ii].Clear();
                    }
                }
            }
        }
    }

    #endregion
}
