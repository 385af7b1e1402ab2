using UnityEngine;
using System;

public class SliderHorizontal : TSlider
{
	public Camera _GUICamera;
	public Transform _ValueBar;
	public AudioClip _SfxTouchDown;
	public AudioClip _SfxTouchUp;
	public AudioClip _SfxClick;
	public float _MaxDeltaX = 10.0f;
	public float _GamePadDeltaValue = 0.1f;

	public event Action EventBtnUp;
	public event Action EventBtnClick;

	Vector3 m_vTouchCurrentPos;
	Vector3 m_vTouchPrevPos;
	Vector3 m_vInitPos;
	Transform	m_COTransform;

	public override float Value
	{
		get
		{
			return base.Value;
		}

		set
		{
			value = Mathf.Clamp01(value);

			if (m_fValue != value)
			{
				m_fPrevValue = m_fValue;
				m_fValue = value;

				m_COTransform.localPosition = new Vector3(m_vInitPos.x + m_fValue * _MaxDeltaX, 0, 0);
				
				if (_ValueBar)
				{	
					_ValueBar.localScale = new Vector3(m_fValue, 1.0f, 1.0f);
				}
				
				FireEventValueChanged();
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();

		m_COTransform = transform;
		
		m_vInitPos = m_COTransform.localPosition;
		
		m_COTransform.localPosition = new Vector3(m_vInitPos.x + m_fValue * _MaxDeltaX, 0, 0);
		
		if (_ValueBar)
		{	
			_ValueBar.localScale = new Vector3(Mathf.Clamp01(m_fValue), 1.0f, 1.0f);
		}

		IsSelected = false;
	}

	void Start()
	{
		_GUICamera = GUICamera.singleton._GUICamera;
		enabled = false;
	}

	// this function gets called for the first touch / main mouse click on this component (will be most likely the only one)
	// declared in inherited component and used in TPanel (polymorphism/inheritance)
	public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction) 
	{
		bool bRes = base.EvBtnDown(coRay, nID, vPos, coCamera, performAction);

		if (bRes)
		{
			enabled = true;
			m_vTouchCurrentPos = vPos;
			m_vTouchPrevPos = vPos;

			if (audio && _SfxTouchDown)
			{	
				audio.clip = _SfxTouchDown;
				audio.Play();
			}
		}

		return bRes;
	}

	// this function gets called for touch released / main mouse button released on this component
	// declared in inherited component and used in TPanel (polymorphism/inheritance)
	public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction) 
	{		
		bool bRes = base.EvBtnUp(coRay, nID, vPos, coCamera, performAction);

		if (bRes)
		{
			enabled = false;
			if (audio && _SfxTouchUp)
			{	
				audio.clip = _SfxTouchUp;
				audio.Play();
			}

			if (EventBtnUp != null)
			{
				// nothing of concern to pass, so just call event
				EventBtnUp();
			}
		}

		return bRes;
	}

	public override bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction) 
	{
		bool bRes = base.EvBtnClick(nID, vPos, coCamera, performAction);

		if (bRes)
		{
			if (audio && _SfxClick)
			{	
				audio.clip = _SfxClick;
				audio.Play();
			}

			if (EventBtnClick != null)
			{
				// nothing of concern to pass, so just call event
				EventBtnClick();
			}
		}

		return bRes;
	}

	void Update()
	{
		m_vTouchCurrentPos = GameInput.GetPosition(m_nTouchID);

		Ray coRay = _GUICamera.ScreenPointToRay(m_vTouchCurrentPos);

		if (m_fValue == 0 || m_fValue == 1)
		{
		
		RaycastHit coRayCastHit;
		if (_Collider.Raycast(coRay, out coRayCastHit, Mathf.Infinity))
		{
		Vector3 vDelta = _GUICamera.ScreenToWorldPoint(m_vTouchCurrentPos) - _GUICamera.ScreenToWorldPoint(m_vTouchPrevPos);
				
		float fDelta = Mathf.Clamp((m_COTransform.localPosition + vDelta).x - m_vInitPos.x, 0, _MaxDeltaX);
				
		Value = fDelta / _MaxDeltaX; 

		}
		}
		else
		{	
		Vector3 vDelta = _GUICamera.ScreenToWorldPoint(m_vTouchCurrentPos) - _GUICamera.ScreenToWorldPoint(m_vTouchPrevPos);
				
		float fDelta = Mathf.Clamp((m_COTransform.localPosition + vDelta).x - m_vInitPos.x, 0, _MaxDeltaX);
				
		Value = fDelta / _MaxDeltaX;
		}

		m_vTouchPrevPos = m_vTouchCurrentPos;
	}

	// called whenever an event gets triggered for this object
	// declared in inherited component and used in TPanel (polymorphism/inheritance)
	public override void EvGamePadButtonPressed(GameInput.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction) 
	{
	 	switch(eButton)
	 	{
	 		case GameInput.EGamePadButton.DPadLeft:
	 		case GameInput.EGamePadButton.ButtonL1:
	 			Value -= _GamePadDeltaValue;
	 			if (EventBtnUp != null)
	 			{
	 				EventBtnUp();
		 		}
	 			break;
	 		case GameInput.EGamePadButton.DPadRight:
	 		case GameInput.EGamePadButton.ButtonR1:
	 			Value += _GamePadDeltaValue;
				if (EventBtnUp != null)
	 			{
	 				EventBtnUp();
		 		}
	 			break;
	 		case GameInput.EGamePadButton.DPadUp:
	 			SetNextComponent(_PadData._OnPressedUp);
	 			break;
	 		case GameInput.EGamePadButton.DPadDown:
	 			SetNextComponent(_PadData._OnPressedDown);
	 			break;
	 		default:
	 			break;
	 	}
	} 
}
