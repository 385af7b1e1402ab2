/*
 * Drives a dialog button from touch and gamepad input, tracking three states: pressed (a held
 * touch ID), selected and enabled. Whenever one of them changes, it shows the matching state
 * objects. EvBtnDown claims a touch by raycasting against the collider and EvBtnUp releases it,
 * while the reaction type decides whether down, up or click runs the action through
 * EvPerformAction. Each step plays a clip and starts or stops the touch-down particles, and
 * EventTouchDown and EventTouchUp report whether the action path was taken. Start fills unset
 * clips from the dialog manager's defaults.
 */
using System;
using UnityEngine;

/// <summary>
/// Button connection for a dialog
/// </summary>
public class TButtonSFR : TDialogComponent
{
    [Header("SFX Settings")]
    public AudioSource _AudioSource;
    public AudioClip _SfxOnTouchDownActive;
    public AudioClip _SfxOnTouchUpActive;
    public AudioClip _SfxOnTouchDownDisabled;
    public AudioClip _SfxOnTouchUpDisabled;
    public AudioClip _SfxOnTouchClick;
    public AudioClip _SfxOnPerformAction;
    /// <summary>
    /// Multiplied by the global SFX volume in PlayAudio.
    /// </summary>
    public float _SfxVolume = 1.0f;
    /// <summary>
    /// Pitch range from x to y; Start replaces it with the manager default unless _OverridePitch is
    /// set.
    /// </summary>
    public Vector2 _MinMaxPitch = Vector2.one;
    public bool _OverridePitch = false;

    [Header("Object Active")]
    public GameObject _ActiveOnTouchDown;
    public GameObject _ActiveOnTouchUp;
    public GameObject _ActiveSelectedOnTouchDown;
    public GameObject _ActiveSelectedOnTouchUp;

    [Header("Object Disabled")]
    public GameObject _DisabledOnTouchDown;
    public GameObject _DisabledOnTouchUp;
    public GameObject _DisabledSelectedOnTouchDown;
    public GameObject _DisabledSelectedOnTouchUp;

    [Header("Object Indicator")]
    public GameObject _NewItemIndication;

    [Header("FX Settings")]
    public bool _ClearParticlesOnDisable = true;
    public ParticleSystem[] _FxOnTouchDown;

    /// <summary>
    /// Kept here rather than in PadData, so the base IsSelected and its EventSelectedChanged are
    /// bypassed.
    /// </summary>
    private bool m_bSelected;
    private bool m_bEnabled = true;

    /// <summary>
    /// The argument is true when the action path was taken, meaning the reaction type matched or a
    /// gamepad action was given; EvPerformAction may still skip the action while disabled.
    /// </summary>
    public event Action<bool> EventTouchDown;
    public event Action<bool> EventTouchUp;

    public override bool Enabled
    {
        get
        {
            return m_bEnabled;
        }
        set
        {
            m_bEnabled = value;
            // Setting the value refreshes the state objects immediately.
            UpdateButtonStatus();
        }
    }

    public bool IsPressed
    {
        get
        {
            // A touch ID is held from a hitting EvBtnDown until the EvBtnUp with the same ID.
            return m_nTouchID != INVALID_TOUCH;
        }
    }

    public override bool IsSelected
    {
        get
        {
            return m_bSelected;
        }
        set
        {
            SetSelected(value);
        }
    }

    public void SetSelected(bool bSelected)
    {
        m_bSelected = bSelected;
        UpdateButtonStatus();
    }

    /// <summary>
    /// Example: not selected, enabled and pressed shows _ActiveOnTouchDown, hides _ActiveOnTouchUp,
    /// and hides the selected and disabled objects. When one object is assigned to both the down
    /// and the up slot of a pair, the pressed test is dropped, so it stays shown in either press
    /// state.
    /// </summary>
    protected virtual void UpdateButtonStatus()
    {
        if (_ActiveOnTouchDown)
        {
            if (_ActiveOnTouchDown != _ActiveOnTouchUp)
                _ActiveOnTouchDown.SetActive(!m_bSelected && IsPressed && Enabled);
            else
                _ActiveOnTouchDown.SetActive(!m_bSelected && Enabled);
        }
        if (_ActiveOnTouchUp)
        {
            if (_ActiveOnTouchUp != _ActiveOnTouchDown)
                _ActiveOnTouchUp.SetActive(!m_bSelected && !IsPressed && Enabled);
            else
                _ActiveOnTouchUp.SetActive(!m_bSelected && Enabled);
        }

        if (_DisabledOnTouchDown)
        {
            if (_DisabledOnTouchDown != _DisabledOnTouchUp)
                _DisabledOnTouchDown.SetActive(!m_bSelected && IsPressed && !Enabled);
            else
                _DisabledOnTouchDown.SetActive(!m_bSelected && !Enabled);
        }

        if (_DisabledOnTouchUp)
        {
            if (_DisabledOnTouchUp != _DisabledOnTouchDown)
                _DisabledOnTouchUp.SetActive(!m_bSelected && !IsPressed && !Enabled);
            else
                _DisabledOnTouchUp.SetActive(!m_bSelected && !Enabled);
        }


        if (_ActiveSelectedOnTouchDown != null)
        {
            if (_ActiveSelectedOnTouchDown != _ActiveSelectedOnTouchUp)
                _ActiveSelectedOnTouchDown.SetActive(m_bSelected && IsPressed && Enabled);
            else
                _ActiveSelectedOnTouchDown.SetActive(m_bSelected && Enabled);
        }
        if (_ActiveSelectedOnTouchUp != null)
        {
            if (_ActiveSelectedOnTouchUp != _ActiveSelectedOnTouchDown)
                _ActiveSelectedOnTouchUp.SetActive(m_bSelected && !IsPressed && Enabled);
            else
                _ActiveSelectedOnTouchUp.SetActive(m_bSelected && Enabled);
        }

        if (_DisabledSelectedOnTouchDown != null)
        {
            if (_DisabledSelectedOnTouchDown != _DisabledSelectedOnTouchUp)
                _DisabledSelectedOnTouchDown.SetActive(m_bSelected && IsPressed && !Enabled);
            else
                _DisabledSelectedOnTouchDown.SetActive(m_bSelected && !Enabled);
        }
        if (_DisabledSelectedOnTouchUp != null)
        {
            if (_DisabledSelectedOnTouchUp != _DisabledSelectedOnTouchDown)
                _DisabledSelectedOnTouchUp.SetActive(m_bSelected && !IsPressed && !Enabled);
            else
                _DisabledSelectedOnTouchUp.SetActive(m_bSelected && !Enabled);
        }
    }

    protected virtual void OnDisable()
    {
        EnableFxOnTouchDown(false, _ClearParticlesOnDisable);
    }

    protected override void Awake()
    {
        base.Awake();
        // Goes through SetSelected, so the state objects are set once at startup before any input.
        IsSelected = false;
        if (_NewItemIndication)
        {
            _NewItemIndication.SetActive(false);
        }
    }

    protected virtual void OnDestroy()
    {
    }

    // Use this for initialization
    protected virtual void Start()
    {
        // Defaults apply only if the manager singleton exists at Start; _SfxOnPerformAction has no
        // default.
        if (DialogManager.IsSingletonCreated)
        {
            if (_AudioSource == null)
                _AudioSource = DialogManager.singleton._DefaultAudioSource;

            if (_SfxOnTouchDownActive == null)
                _SfxOnTouchDownActive = DialogManager.singleton._DefaultSfxOnTouchDownActive;

            if (_SfxOnTouchUpActive == null)
                _SfxOnTouchUpActive = DialogManager.singleton._DefaultSfxOnTouchUpActive;

            if (_SfxOnTouchDownDisabled == null)
                _SfxOnTouchDownDisabled = DialogManager.singleton._DefaultSfxOnTouchDownDisabled;

            if (_SfxOnTouchUpDisabled == null)
                _SfxOnTouchUpDisabled = DialogManager.singleton._DefaultSfxOnTouchUpDisabled;

            if (_SfxOnTouchClick == null)
                _SfxOnTouchClick = DialogManager.singleton._DefaultSfxOnTouchClick;

            // Without _OverridePitch, the pitch range set on the button is discarded.
            if (!_OverridePitch)
                _MinMaxPitch = DialogManager.singleton._DefaultMinMaxPitch;
        }
    }

    public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
    {
        RaycastHit hitInfo;
        // A second touch is ignored while one is held. A disabled button still claims the touch so
        // it can show its disabled objects and play its disabled clip.
        if (!IsPressed && IsActive && _Collider.Raycast(coRay, out hitInfo, Mathf.Infinity))
        {
            // The touch ID is set before UpdateButtonStatus so IsPressed already reads true.
            m_nTouchID = nID;
            UpdateButtonStatus();

            PlayAudio(Enabled ? _SfxOnTouchDownActive : _SfxOnTouchDownDisabled);
            EnableFxOnTouchDown(true);

            if (_ReactionType == EReactionType.OnTouchDown)
            {
                EvPerformAction(nID, vPos, coCamera, performAction);

                if (EventTouchDown != null)
                    EventTouchDown(true);
            }
            else
            {
                if (EventTouchDown != null)
                    EventTouchDown(false);
            }
        }
        // True whenever some touch holds the button and it is enabled. A disabled button claims
        // the touch but reports false, and a call with another ID while a touch is held reports
        // true.
        return (m_nTouchID != INVALID_TOUCH && Enabled);
    }

    public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
    {
        if (m_nTouchID == nID)
        {
            // Clearing the ID before UpdateButtonStatus makes the up-state objects show.
            m_nTouchID = INVALID_TOUCH;
            UpdateButtonStatus();

            PlayAudio(Enabled ? _SfxOnTouchUpActive : _SfxOnTouchUpDisabled);
            EnableFxOnTouchDown(false);

            RaycastHit hitInfo;
            // The action fires only if the release ray still hits the collider, so releasing off
            // the button skips it.
            if (_ReactionType == EReactionType.OnTouchUp && performAction != null && _Collider.Raycast(coRay, out hitInfo, Mathf.Infinity))
            {
                EvPerformAction(nID, vPos, coCamera, performAction);

                if (EventTouchUp != null)
                    EventTouchUp(true);
            }
            else
            {
                if (EventTouchUp != null)
                    EventTouchUp(false);
            }

            // Returns true for the matching touch even when no action ran.
            return true;
        }
        return false;
    }

    public override bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
    {
        // EvBtnUp clears the touch ID, so a click must arrive before the up of the same touch to
        // match.
        if (m_nTouchID == nID)
        {
            if (_ReactionType == EReactionType.OnClick)
            {
                EvPerformAction(nID, vPos, coCamera, performAction);
            }

            // The click clip plays for any matching touch, whatever the reaction type.
            PlayAudio(_SfxOnTouchClick);
            return true;
        }
        return false;
    }

    public virtual void EvPerformAction(int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
    {
        // Both the action and its clip are skipped while the button is disabled or inactive.
        if (performAction != null && Enabled && IsActive)
        {
            performAction(this, nID, coCamera);
            PlayAudio(_SfxOnPerformAction);
        }
    }

    public override void EvGamePadSelected(bool bSelected)
    {
        // Gamepad focus uses the same selected flag as SetSelected.
        IsSelected = bSelected;
    }

    public override void EvGamePadBtnDown(Action<TDialogComponent, int, Camera> performAction)
    {
        if (Visible && IsActive && Enabled)
        {
            // Gamepad presses hold no touch, so the button stays unpressed.
            m_nTouchID = INVALID_TOUCH;
            if (performAction != null)
            {
                // Gamepad input has no touch or camera, so INVALID_TOUCH and null are passed.
                performAction(this, INVALID_TOUCH, null);
                // Falls back to the active touch-down clip when no perform clip is set.
                if (_SfxOnPerformAction)
                {
                    PlayAudio(_SfxOnPerformAction);
                }
                else
                {
                    PlayAudio(_SfxOnTouchDownActive);
                }

                if (EventTouchDown != null)
                    EventTouchDown(true);
            }
            else
            {
                // Without an action, the disabled clip plays even though the button is enabled.
                PlayAudio(_SfxOnTouchDownDisabled);

                if (EventTouchDown != null)
                    EventTouchDown(false);
            }

            EnableFxOnTouchDown(true);
            // Moves focus to the first selectable component in _OnActionPerform.
            SetNextComponent(_PadData._OnActionPerform);
        }
    }

    protected virtual void PlayAudio(AudioClip clip)
    {
        if (_AudioSource && clip)
        {
            // Example: _SfxVolume 0.5 and a global volume of 0.8 give 0.4. Pitch is drawn on each
            // play, so the default range of 1 to 1 gives 1.
            _AudioSource.volume = _SfxVolume * GameSettings.SfxVolume;
            _AudioSource.pitch = UnityEngine.Random.Range(_MinMaxPitch.x, _MinMaxPitch.y);
            _AudioSource.PlayOneShot(clip);
        }
    }

    public virtual void EnableFxOnTouchDown(bool bEnabled, bool bClear = false)
    {
        // Starting is skipped while disabled but stopping always proceeds, which lets OnDisable
        // stop particles; null entries are skipped.
        if (_FxOnTouchDown != null && (Enabled || !bEnabled))
        {
            for (int i = 0; i < _FxOnTouchDown.Length; i++)
            {
                if (_FxOnTouchDown[i] != null)
                {
                    if (bEnabled)
                    {
                        _FxOnTouchDown[i].Play();
                    }
                    else
                    {
                        _FxOnTouchDown[i].Stop();
                        if (bClear)
                            _FxOnTouchDown[i].Clear();
                    }
                }
            }
        }
    }

    public void EnableNewItemIndication(bool bEnabled)
    {
        if (_NewItemIndication != null)
        {
            _NewItemIndication.SetActive(bEnabled);
        }
    }

    /// <summary>
    /// Checks only the object's own active flag, not whether its parents are active.
    /// </summary>
    protected bool IsNewItemIndicationVisible { get { return _NewItemIndication != null && _NewItemIndication.activeSelf; } }

    /// <summary>
    /// Calls to this method are removed unless DEBUG_BUTTONS is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_BUTTONS")]
    void Log(string strMessage)
    {
        string strClass = this.GetType().Name;
        Debug.Log(strClass + " -> " + strMessage);
    }
}
