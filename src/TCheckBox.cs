/*
 * A checkbox for the dialog input system. It flips Selected when its action fires and shows one of
 * two GameObjects for the checked state. Like the button, it captures one touch ID in EvBtnDown,
 * whose ray must hit the collider. EvBtnUp and EvBtnClick act only for that ID, and the toggle
 * happens in whichever step _ReactionType selects. Each step plays a sound through PlayAudio at
 * _AudioVolume times the global SFX volume, with no pitch change.
 */
using UnityEngine;

public class TCheckBox : TDialogComponent
{
    #region Editor Variables
    public	AudioSource	_AudioSource;
	public	AudioClip	_SfxOnTouchDown;
	public	AudioClip	_SfxOnTouchUp;
    public	AudioClip	_SfxOnTouchClick;
    public	AudioClip	_SfxOnPerformAction;
    public GameObject _GameObject_Checked, _GameObject_NOTChecked;
    public float _AudioVolume = 1;
    #endregion

    #region Member Variables
    private bool m_bSelected;
    private bool m_bEnabled = true;
	#endregion

    #region Properties
    public override bool Enabled
    {
        get { return m_bEnabled; }
        // Only stores the flag; nothing on screen changes.
        set { m_bEnabled = value; }
    }

    public bool Selected
    {
        get { return m_bSelected; }
        set
        {
            // No change check: assigning the same value reapplies the visuals. Both objects must
            // be assigned for either to switch.
            m_bSelected = value;
            if (_GameObject_Checked && _GameObject_NOTChecked)
            {
                if (value)
                {
                    _GameObject_Checked.SetActive(true);
                    _GameObject_NOTChecked.SetActive(false);
                }
                else
                {
                    _GameObject_Checked.SetActive(false);
                    _GameObject_NOTChecked.SetActive(true);
                }
            }
        }
    }
	#endregion
	
	#region Unity Methods
	private void Start()
	{
		// Unlike the clips, the audio source is always taken from DialogManager, replacing any
		// inspector value.
		_AudioSource = TSingleton<DialogManager>.singleton._DefaultAudioSource;
        if (!_SfxOnTouchDown)
            _SfxOnTouchDown = TSingleton<DialogManager>.singleton._DefaultSfxOnTouchDownActive;
        if (!_SfxOnTouchUp)
            _SfxOnTouchUp = TSingleton<DialogManager>.singleton._DefaultSfxOnTouchUpActive;
        if (!_SfxOnTouchClick)
            _SfxOnTouchClick = TSingleton<DialogManager>.singleton._DefaultSfxOnTouchClick;
	}
	#endregion

    #region Member Methods
    public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
	{
		// Every touch-down first forgets the tracked touch, so a new touch that misses the
		// collider also drops one already held.
		m_nTouchID = INVALID_TOUCH;
		if (IsActive && m_bEnabled)
		{
	 		RaycastHit hit;
	
			if (_Collider.Raycast(coRay, out hit, Mathf.Infinity))
		   	{
				m_nTouchID = nID;

                if (_ReactionType == TDialogComponent.EReactionType.OnTouchDown && performAction != null)
                {
                    // Toggled before performAction runs, so the callback reads the new state.
                    Selected = !m_bSelected;
                    performAction(this, nID, coCamera);

                    if (_SfxOnPerformAction)
                        PlayAudio(_SfxOnPerformAction);
                    else
						PlayAudio(_SfxOnTouchDown);
                }
                else
                {
                    PlayAudio(_SfxOnTouchDown);
                }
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

            // The toggle on release needs the pointer still over the collider; the touch is
            // released either way.
            if (_ReactionType == TDialogComponent.EReactionType.OnTouchUp && performAction != null &&
				_Collider.Raycast(coRay, out hit, Mathf.Infinity))
			{
				Selected = !m_bSelected;
				performAction(this, nID, coCamera);
                
				if (_SfxOnPerformAction)
                    PlayAudio(_SfxOnPerformAction);
                else
					PlayAudio(_SfxOnTouchUp);
			}
			else
			{
                PlayAudio(_SfxOnTouchUp);
			}

            return true;
		}
		return false;
	}
	
	public override bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
	{
		// Needs the still-tracked touch ID, so a click after EvBtnUp for the same touch is
		// ignored.
		if (m_nTouchID == nID)
		{
            if (_ReactionType == TDialogComponent.EReactionType.OnClick && performAction != null)
            {
                Selected = !m_bSelected;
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
    #endregion

    void PlayAudio(AudioClip clip)
    {
        if (_AudioSource && clip)
        {
            _AudioSource.clip = clip;
            // Volume is _AudioVolume times the global setting, e.g. 1 against 0.6 gives 0.6.
            _AudioSource.volume = _AudioVolume * GameSettings.SfxVolume;
            _AudioSource.Play();
        }
    }
}
