/*
 * Draws letterbox margins as two quads on the GUI layer, sized from the GUI camera's orthographic
 * view. FadeIn and FadeOut reset a timer and give it a direction. Update then moves the timer in
 * unscaled time, and the margin curve at that timer value sets how far each quad slides in from
 * its screen edge. A fade-out hides both quads when it ends, and a non-zero delay starts a fade-in
 * by coroutine.
 */
using UnityEngine;
using System.Collections;

public class LetterboxGuiFX : MonoBehaviour
{
	public Camera _GuiCamera;
	public Material _MarginMaterial;

	public float _MarginSize = 0.1f;
	public float _MarginFadeSpeed = 1.0f;
	public bool _ActiveOnStart;
    public float _FadeInDelay = 0.0f;
	public AnimationCurve _MarginFadeAnim;

	public class Margin
	{
		private Transform m_CoTransform;
		private Vector3 m_vLocalPosition;

		public Transform CoTransform{ get{ return m_CoTransform; } set{ m_CoTransform = value; } }
		/// <summary>
		/// The setter writes straight to the transform, so CoTransform must be assigned first. The
		/// getter returns the cached value and not the transform's current position.
		/// </summary>
		public Vector3 LocalPosition{ get{ return m_vLocalPosition; } set { m_vLocalPosition = value; m_CoTransform.localPosition = m_vLocalPosition; } }

	}

	private Margin m_TopMargin = new Margin();
	private Margin m_BottomMargin = new Margin();

	private Rect m_NormalizedRect;
	private float m_fTimer;
	private float m_fFadeSpeed;
	private float m_fScreenSize;
	private float m_fMarginSize;

	void Awake()
	{
		GameObject _TopQuad = GameObject.CreatePrimitive( PrimitiveType.Quad );
		Destroy( _TopQuad.collider );
		_TopQuad.layer = LayerMask.NameToLayer( "GUI" );
		_TopQuad.name = "Top Margin";
		_TopQuad.renderer.sharedMaterial = _MarginMaterial;
		Transform _TopQuadTransform = _TopQuad.transform;
		_TopQuadTransform.parent = transform;

		// For example, an orthographic size of 5 makes the screen 10 units tall. A margin size of
		// 0.1 then gives 0.5, and in landscape at aspect 1.5 that becomes about 0.333. The quad
		// width is 10 × max(1.5, 2) = 20.
		m_fScreenSize = _GuiCamera.orthographicSize * 2.0f;
		Vector3 _vNewSize = Vector3.one * m_fScreenSize;
		m_fMarginSize = m_fScreenSize * _MarginSize * 0.5f;
		m_fMarginSize *= ( GameSettings.LandscapeMode ) ? 1.0f / _GuiCamera.aspect : _GuiCamera.aspect;
		_vNewSize.x *= Mathf.Max( _GuiCamera.aspect, 2.0f );
		_vNewSize.y = m_fMarginSize;
		_vNewSize.z = 1.0f;
		_TopQuadTransform.localScale = _vNewSize;

		m_TopMargin.CoTransform = _TopQuadTransform;
        m_TopMargin.LocalPosition = new Vector3(0.0f, 0.0f, 1.0f);

		// The copy keeps the material, layer and scale, but it needs its own parent and Margin
		// entry.
		_TopQuad = (GameObject)Instantiate( _TopQuad );
		_TopQuad.name = "Bottom Margin";
		Destroy( _TopQuad.collider );
		_TopQuad.transform.parent = transform;

		m_BottomMargin.CoTransform = _TopQuad.transform;
        m_BottomMargin.LocalPosition = new Vector3(0.0f, 0.0f, 1.0f);

		Enable( _ActiveOnStart );
		if( _ActiveOnStart )
		{
			m_fTimer = 1.0f;
			UpdatePosition();
		}

		if( _FadeInDelay > float.Epsilon )
			StartCoroutine( DelayedFade( _FadeInDelay ) );
		else
			enabled = false;
	}

	private IEnumerator DelayedFade( float fDelay )
	{
		yield return new WaitForSeconds( fDelay );
		FadeIn();
	}

	private void Enable( bool bEnable )
	{
		m_TopMargin.CoTransform.renderer.enabled = bEnable;
		m_BottomMargin.CoTransform.renderer.enabled = bEnable;
	}

	public void FadeIn()
	{
		m_fTimer = 0.0f;
		m_fFadeSpeed = _MarginFadeSpeed;
		UpdatePosition();
		Enable( true );
		enabled = true;
	}

	public void FadeOut()
	{
		m_fTimer = 1.0f;
		m_fFadeSpeed = -_MarginFadeSpeed;
		UpdatePosition();
		Enable( true );
		enabled = true;
	}

	void Update()
	{
		if( Mathf.Abs( m_fFadeSpeed ) > float.Epsilon )
		{
			// Dividing by timeScale makes the fade run in real time. When the time scale is zero,
			// the timer freezes.
			m_fTimer += ( Time.timeScale > 0.0f ) ? m_fFadeSpeed * Time.deltaTime / Time.timeScale : 0.0f;
			if( m_fFadeSpeed > 0.0f )
			{
				if( m_fTimer >= 1.0f )
				{
					m_fTimer = 1.0f;
					enabled = false;
				}
			}
			else
			{
				if( m_fTimer <= 0.0f )
				{
					m_fTimer = 0.0f;
					Enable( false );
					enabled = false;
				}
			}
	
			UpdatePosition();
		}
	}
	
	private void UpdatePosition()
	{
		float _Size = m_fMarginSize * _MarginFadeAnim.Evaluate( m_fTimer );
		Vector3 _vNewPosition = m_TopMargin.LocalPosition;
		// When the curve is at 1, the quad centre sits at half the screen height minus half the
		// margin, so the quad fills the top margin band. When the curve is at 0, the quad sits
		// just above the screen edge. The bottom quad is a mirror image.
		_vNewPosition.y = m_fScreenSize * 0.5f + m_fMarginSize * 0.5f - _Size;
		m_TopMargin.LocalPosition = _vNewPosition;
		_vNewPosition.y = -_vNewPosition.y;
		m_BottomMargin.LocalPosition = _vNewPosition;
	}
}
