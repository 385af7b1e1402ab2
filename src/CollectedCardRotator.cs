/*
 * Flips a collected card between front and back in response to horizontal touch swipes or D-pad
 * left and right. Input handlers are attached only once EvAnimationShowingCompleted runs, and are
 * removed for good once the game panel's next button fires. Each flip starts a Go tween on
 * _RotatedObject and blocks further flips until EvRotationCompleted. Input that arrives during a
 * flip is stored in m_bRotatePressed and m_fNextDist and replayed when the tween ends. Update
 * measures how far the object turned each frame and uses that to scroll and show or hide the trail
 * renderers.
 */
using UnityEngine;

public class CollectedCardRotator : MonoBehaviour
{
	public Collider _Collider;
	public Transform _RotatedObject;
	public GameObject _Card;
	public GameObject _Frame;
    public GameObject _Rewers;
	public Camera _Camera;
	public TextMesh _Number;
	public TextMesh _Label;
	public GameObject _Icon;
	public Shader _TextShaderHack;
	public Texture2D _GoldFrameTexture;
	
	public GoEaseType _EasyType;
	
	public Renderer[] _Trails;
	
	public float _RotationTime = 1.0f;
	public float _TouchPressedTime = 0.3f;
	public float _ScreenDistPercent = 0.1f;
	public float _TrailTextureOffset = 0.6f;
	public float _TrailDampTime = 0.4f;
	
	/// <summary>
	/// True only between flips; input that arrives while it is false is queued instead of starting
	/// a flip.
	/// </summary>
	private bool m_bEnabled = false;
	private bool m_bRotatePressed = false;
	
	private bool m_bFrontVisible = true;
	
	/// <summary>
	/// -1 means no touch is being tracked; only one touch is followed at a time.
	/// </summary>
	private int m_nTouchID = -1;
	private Vector3 m_vTouchScreenPos = Vector3.zero;
	private float m_fTouchTime;
	
	/// <summary>
	/// Only the sign matters to StartRotation. A release that is not a qualifying swipe leaves the
	/// previous value, so the first tap after start uses 0, which counts as the positive direction.
	/// </summary>
	private float m_fDist;
	private float m_fNextDist;
	
	private Material[] m_TrailMaterials;
	
	/// <summary>
	/// Angle turned recently in degrees, clamped to ±120 and damped back toward zero each frame.
	/// </summary>
	private float m_fAngle;
	private Quaternion m_qPrevRotation;
	private float m_fAngleSmoothDampVelocity;
	
	private bool m_bTrailEnabled = false;
	
	private bool m_bDismissed = false;
	
	void Awake()
	{
		// Trail materials are cached so Update can scroll them, and the trails start hidden until
		// a flip moves the card.
		if (_Trails != null && _Trails.Length > 0)
		{	
			m_TrailMaterials = new Material[_Trails.Length];
			for( int nI = 0; nI < _Trails.Length; ++nI )
			{
				m_TrailMaterials[ nI ] = _Trails[ nI ].material;
				_Trails[ nI ].enabled = false;
			}
		}
	}
	
	void Start()
	{
		DialogGamePanel.EventBtnNextPressed += EvGamePanelDismissed;
	}
	
	void Update()
	{
		// Example: if the card turned 30 degrees this frame and the stored angle was 40, it
		// becomes 70. The offset x is then 1 - 0.7 = 0.3, which times _TrailTextureOffset 0.6
		// gives 0.18.
		float fAngle = Quaternion.Angle( m_qPrevRotation, _RotatedObject.localRotation );
		m_qPrevRotation = _RotatedObject.localRotation;
		m_fAngle = Mathf.Clamp( m_fAngle + fAngle, -120.0f, 120.0f );
		
		Vector2 vOffset = Vector2.zero;
		vOffset.x = 1.0f - Mathf.Clamp01( m_fAngle / 100.0f );
		for( int nI = 0; m_TrailMaterials != null && nI < m_TrailMaterials.Length; ++nI )
		{
			m_TrailMaterials[ nI ].mainTextureOffset = vOffset * _TrailTextureOffset;
		}

		m_fAngle = Mathf.SmoothDamp( m_fAngle, 0.0f, ref m_fAngleSmoothDampVelocity, _TrailDampTime );

		
		// Trails stay visible while the damped angle is at least one degree, and their renderers
		// are switched only when that result changes.
		bool bTrailEnabled = Mathf.Abs( m_fAngle ) >= 1.0f;
		
		if ( bTrailEnabled != m_bTrailEnabled )
		{
			m_bTrailEnabled = bTrailEnabled;
			
			for( int nI = 0; nI < _Trails.Length; ++nI )
				_Trails[ nI ].enabled = bTrailEnabled;
		}
	}
	
	void OnDestroy()
	{
		UnregisterEvents();
		DialogGamePanel.EventBtnNextPressed -= EvGamePanelDismissed;
	}
	
	private void RegisterEvents()
	{
		// Once dismissed, handlers are never attached again, even if the showing animation
		// completes later.
		if ( !m_bDismissed )
		{
			GameInput.EventTouchDown += EvTouchPressed;
			GameInput.EventTouchUp += EvTouchUp;
		
			GameInput.EventGamePadButtonPressed += EvGamePadPressed;
		}
	}
	
	private void UnregisterEvents()
	{
		GameInput.EventTouchDown -= EvTouchPressed;
		GameInput.EventTouchUp -= EvTouchUp;
		
		GameInput.EventGamePadButtonPressed -= EvGamePadPressed;
	}
	
	private void EvAnimationShowingCompleted()
	{
		m_bRotatePressed = false;
		m_bEnabled = true;
		
		// Removing before adding keeps each handler attached only once if this runs more than
		// once.
		UnregisterEvents();
		RegisterEvents();
	}
	
	private void EvGamePanelDismissed()
	{
		m_bDismissed = true;
		
		UnregisterEvents();		
		UnregisterEvents();
	}
	
	void EvGamePadPressed( GameInput.EGamePadButton eButton )
	{
		if ( eButton == GameInput.EGamePadButton.DPadLeft || eButton == GameInput.EGamePadButton.DPadRight )
		{
			if ( m_bEnabled )
			{
				// D-pad left gives -1 and right gives +1, so the direction matches a swipe of the
				// same side.
				m_fDist = eButton == GameInput.EGamePadButton.DPadLeft ? -1 : 1;
				StartRotation();	
	
				m_bEnabled = false;
				m_bFrontVisible = !m_bFrontVisible;
				
				m_bRotatePressed = false;
				
				audio.Play();
			}
			else
			{
				m_fNextDist = eButton == GameInput.EGamePadButton.DPadLeft ? -1 : 1;
				m_bRotatePressed = true;
			}
		}
	}
	
	void EvTouchPressed( int nTouchID )
	{
		if ( m_nTouchID == -1 )
		{
			// A touch is tracked only when no other touch is tracked and its ray hits the card's
			// collider.
			Ray oRay = _Camera.ScreenPointToRay( GameInput.GetPosition(nTouchID) );
			
			RaycastHit oHit = new RaycastHit();
			if ( _Collider.Raycast( oRay, out oHit, float.PositiveInfinity ) )
			{
				m_nTouchID = nTouchID;				
				m_vTouchScreenPos = GameInput.GetPosition( m_nTouchID );
				
				m_fTouchTime = Time.time;
			}
		}
	}
	
	void EvTouchUp( int nTouchID )
	{
		if ( nTouchID == m_nTouchID )
		{
			if ( m_bEnabled )
			{
				// Swipe test, as a fraction of screen width. On a 1000-pixel-wide screen, a
				// 150-pixel move gives 0.15. That counts if it is at least _ScreenDistPercent
				// (0.1) and released within _TouchPressedTime (0.3 s). A tap still flips the card,
				// using the last direction.
				float fDist = ( GameInput.GetPosition( m_nTouchID ).x - m_vTouchScreenPos.x ) / Screen.width;
				if ( Mathf.Abs( fDist ) >= _ScreenDistPercent && ( Time.time - m_fTouchTime < _TouchPressedTime ) )
				{
					m_fDist = fDist;
				}

				StartRotation();
	
				m_bEnabled = false;
				m_bFrontVisible = !m_bFrontVisible;
				
				m_bRotatePressed = false;
				
				audio.Play();
			}
			else
			{
				float fDist = ( GameInput.GetPosition( m_nTouchID ).x - m_vTouchScreenPos.x ) / Screen.width;
				if ( Mathf.Abs( fDist ) >= _ScreenDistPercent && ( Time.time - m_fTouchTime < _TouchPressedTime ) )
				{
					m_fNextDist = fDist;
				}
	
				m_bRotatePressed = true;
			}
			
			// Tracking ends on every release of the tracked touch, whether it flipped the card or
			// queued a flip.
			m_nTouchID = -1;
		}
	}
	
	private void StartRotation()
	{
		for( int nI = 0; nI < _Trails.Length; ++nI )
		{
			// Mirrors each trail's x scale so the trail follows the flip direction.
			float fDirection = m_fDist >= 0.0f ? 1.0f : -1.0f;
			
			Vector3 vScale = _Trails[ nI ].gameObject.transform.localScale;
			vScale.x = fDirection * Mathf.Abs( vScale.x );
			
			_Trails[ nI ].gameObject.transform.localScale = vScale;
		}
			
		
		// From the front, the object snaps to y 180 and tweens z to ±180 with the sign following
		// the direction. From the back, it tweens z to ±0.1 rather than to 0, with the same sign
		// rule.
		if ( m_bFrontVisible )
		{
			_RotatedObject.localRotation = Quaternion.Euler( 0.0f, 180.0f, 0.0f );
			
			if ( m_fDist >= 0.0f )
				Go.to( _RotatedObject, _RotationTime, new GoTweenConfig().localRotation( Quaternion.Euler( 0.0f, 180.0f, 180.0f ), false ).setEaseType( _EasyType ).onComplete( EvRotationCompleted ) );
			else
				Go.to( _RotatedObject, _RotationTime, new GoTweenConfig().localRotation( Quaternion.Euler( 0.0f, 180.0f, -180.0f ), false ).setEaseType( _EasyType ).onComplete( EvRotationCompleted ) );
		}
		else
		{
			if ( m_fDist >= 0.0f )
				Go.to( _RotatedObject, _RotationTime, new GoTweenConfig().localRotation( Quaternion.Euler( 0.0f, 180.0f, 0.1f ), false ).setEaseType( _EasyType ).onComplete( EvRotationCompleted ) );
			else
				Go.to( _RotatedObject, _RotationTime, new GoTweenConfig().localRotation( Quaternion.Euler( 0.0f, 180.0f, -0.1f ), false ).setEaseType( _EasyType ).onComplete( EvRotationCompleted ) );
		}
	}
	
	/// <summary>
	/// Re-enables flipping and removes the finished tween. A queued flip then starts at once using
	/// m_fNextDist, which is not reset, so a queued tap reuses the last queued swipe direction.
	/// </summary>
	private void EvRotationCompleted( AbstractGoTween coTween )
	{
		m_bEnabled = true;
		Go.removeTween( coTween );
		
		if ( m_bRotatePressed )
		{
			m_fDist = m_fNextDist;
			
			m_bRotatePressed = false;
			
			StartRotation();	


			m_bEnabled = false;
			m_bFrontVisible = !m_bFrontVisible;
			
			m_bRotatePressed = false;
			
			audio.Play();
		}
	}
}
