/*
 * Turns vertical touch drags and gamepad presses into a value from 0 to 1. The value is shown by
 * moving this object's local y and, if a bar is assigned, scaling that bar. Start disables the
 * component. A touch accepted by the base EvBtnDown enables it, so Update runs each frame of the
 * drag and feeds pointer movement through the Value setter. EvBtnUp disables it again. Every
 * change goes through Value, which clamps the value, repositions the handle and raises the
 * value-changed event.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class SliderVertical : TSlider
{
	#region Editor Variables
	public	Camera		_GUICamera;
    public Transform _ValueBar;
	/// <summary>
	/// Local travel of the handle: value 0 sits at the starting y and value 1 sits this far above
	/// it.
	/// </summary>
	public	float		_MaxDeltaY	= 10f;
	/// <summary>
	/// Change in value per left or right press; at 0.1, ten presses go from 0 to 1.
	/// </summary>
	public	float		_GamePadDeltaValue	= 0.1f;
    public AudioClip _SfxTouchDown, _SfxTouchUp, _SfxClick;
	#endregion

	#region Member Variables
	private	Vector3		m_vTouchCurrentPos;
	private	Vector3		m_vTouchPrevPos;
	/// <summary>
	/// Local position captured in Awake; all later placements measure from this value-0 position.
	/// </summary>
	private	Vector3		m_vInitPos;
	private Transform	m_COTransform;
	#endregion

    public event System.Action EventBtnUp;
    public event System.Action EventBtnClick;

	#region Properties
    public override float Value
    {
        get { return base.Value; }
        set
        { 
            // Clamping comes first, so setting 1.3 stores 1. A value equal to the stored one
            // changes nothing and raises no event.
            value = Mathf.Clamp01(value);
            
            if (m_fValue != value)
            {
                m_fPrevValue = m_fValue;
                m_fValue = value;
                
                // With _MaxDeltaY 10 and value 0.25 the handle sits 2.5 above its start; x and z
                // are forced to 0.
                m_COTransform.localPosition = new Vector3(0.0f, m_vInitPos.y + m_fValue * _MaxDeltaY, 0.0f);

                if (_ValueBar)
                    _ValueBar.localScale = new Vector3(1.0f, m_fValue, 1.0f);

                FireEventValueChanged();
            }
        }
    }
	#endregion

	#region Unity Methods
	protected override void Awake () 
	{
		base.Awake();

		m_COTransform = this.transform;
		// Must be read before the handle is repositioned below, or the value-0 origin would
		// include the current value's offset.
		m_vInitPos = m_COTransform.localPosition;

		m_COTransform.localPosition = new Vector3(0.0f, m_vInitPos.y + m_fValue * _MaxDeltaY, 0.0f);

        if (_ValueBar)
            _ValueBar.localScale = new Vector3(1.0f, Mathf.Clamp01(m_fValue), 1.0f);

        IsSelected = false;
    }

	private void Start()
    {
        _GUICamera = TSingleton<GUICamera>.singleton._GUICamera;
        // Update stays off until a touch is accepted.
        this.enabled = false;
    }

	public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
	{
		bool b = base.EvBtnDown (coRay, nID, vPos, coCamera, performAction);

		if (b)
		{
			// Enabling the component starts the per-frame drag in Update.
			this.enabled = true;

			// Both positions start equal, so the first Update sees no movement.
			m_vTouchCurrentPos = vPos;
			m_vTouchPrevPos = vPos;

            if (audio && _SfxTouchDown)
            {
                audio.clip = _SfxTouchDown;
                audio.Play();
            }
		}

		return b;
	}

	public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
	{
        bool b = base.EvBtnUp(coRay, nID, vPos, coCamera, performAction);

		if (b)
		{
			// Stops the drag; later pointer movement no longer changes the value.
			this.enabled = false;

            if (audio && _SfxTouchUp)
            {
                audio.clip = _SfxTouchUp;
                audio.Play();
            }

            if (EventBtnUp != null)
                EventBtnUp();
		}

		return b;
	}

    public override bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction)
    {
        bool b = base.EvBtnClick(nID, vPos, coCamera, performAction);

        if (b)
        {
            if (audio && _SfxClick)
            {
                audio.clip = _SfxClick;
                audio.Play();
            }

            if (EventBtnClick != null)
                EventBtnClick();
        }

        return b;
    }

	void Update()
	{
		// Reads the position of the touch captured by the base class, by its stored ID.
		m_vTouchCurrentPos = GameInput.GetPosition(m_nTouchID);
		Ray coRay = _GUICamera.ScreenPointToRay(m_vTouchCurrentPos);

        // At either end, the handle only moves while the pointer ray still hits the collider.
        // Pulling past an end and back does nothing until the pointer returns over the handle.
        if (m_fValue == 0.0f || m_fValue == 1.0f)
        {
            RaycastHit hit;

            if (_Collider.Raycast(coRay, out hit, Mathf.Infinity))
            {
                Vector3 deltaPos = _GUICamera.ScreenToWorldPoint(m_vTouchCurrentPos) - _GUICamera.ScreenToWorldPoint(m_vTouchPrevPos);

                // Example: with _MaxDeltaY 10, a handle 4 above its start and a world move of 1.5
                // upward, yPos is 5.5 and Value becomes 0.55.
                float yPos = Mathf.Clamp((m_COTransform.localPosition + deltaPos).y - m_vInitPos.y, 0.0f, _MaxDeltaY);
                Value = yPos / _MaxDeltaY;
            }
        }
        else
        {
            Vector3 deltaPos = _GUICamera.ScreenToWorldPoint(m_vTouchCurrentPos) - _GUICamera.ScreenToWorldPoint(m_vTouchPrevPos);

            float yPos = Mathf.Clamp((m_COTransform.localPosition + deltaPos).y - m_vInitPos.y, 0.0f, _MaxDeltaY);
            Value = yPos / _MaxDeltaY;
        }

        // Updated every frame, even when the end-stop branch skipped the move, so movement made
        // off the collider is dropped rather than applied later.
        m_vTouchPrevPos = m_vTouchCurrentPos;
	}

    public override void EvGamePadButtonPressed(GameInput.EGamePadButton eButton, System.Action<TDialogComponent, int, Camera> performAction)
    {
		switch(eButton)
		{
		case GameInput.EGamePadButton.DPadLeft:
        case GameInput.EGamePadButton.ButtonL1:
            // The setter clamps, so stepping below 0 or above 1 stops at the end. EventBtnUp is
            // raised after each step, just as after a released drag.
            Value -= _GamePadDeltaValue;

            if (EventBtnUp != null)
                EventBtnUp();
            break;

		case GameInput.EGamePadButton.DPadRight:
        case GameInput.EGamePadButton.ButtonR1:
            Value += _GamePadDeltaValue;

            if (EventBtnUp != null)
                EventBtnUp();
            break;

		case GameInput.EGamePadButton.DPadUp:
            // Up and down move gamepad focus to the neighbours set in _PadData instead of changing
            // the value.
            SetNextComponent(_PadData._OnPressedUp);
			break;
		case GameInput.EGamePadButton.DPadDown:
            SetNextComponent(_PadData._OnPressedDown);
			break;
		}
    }
	#endregion
}
