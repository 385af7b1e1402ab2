using System;
using UnityEngine;

/// <summary>
/// The full-screen fade between dialogs, stages and scenes. Visible = true fades the screen out
/// to the fade colour, Visible = false fades it back in; EventEndShowing / EventEndHiding are
/// raised when the fade has ended (also when it was already there: the callers subscribe and then
/// set Visible, and wait for the event). SetVisble sets it at once and raises the same event.
/// The fade runs on unscaled time, so it also ends while the game is paused (time scale 0).
/// While it covers the screen, or while LockInput is set, the dialogs get no input
/// (DialogManager asks here).
/// </summary>
public class FadeScreen : TSingleton<FadeScreen>
{
	public static event Action EventEndShowing;
	public static event Action EventEndHiding;

	[Header("Fade Screen")]
	public Renderer	_Renderer;
	public Color	_Color = Color.black;
	public float	_FadeTime = 0.5f;

	private float	m_fAlpha = 0.0f;
	private float	m_fFadeTime;
	private bool	m_bTargetVisible = false;
	private bool	m_bFading = false;
	private bool	m_bLockInput = false;

	/// <summary>
	/// True from the start of a fade-out until the screen is clear again.
	/// </summary>
	public bool Visible
	{
		get { return m_bTargetVisible || m_fAlpha > 0.0f; }
		set
		{
			m_bTargetVisible = value;
			m_bFading = true;
		}
	}

	public float DefaultFadeTime
	{
		get { return _FadeTime; }
	}

	/// <summary>
	/// Keeps the dialogs' input locked even while the fade is hidden (a cut-scene).
	/// </summary>
	public bool LockInput
	{
		get { return m_bLockInput; }
		set { m_bLockInput = value; }
	}

	protected override void Awake()
	{
		base.Awake();

		if (this == singleton)
		{
			m_fFadeTime = _FadeTime;
			ApplyAlpha();
		}
	}

	// The length of the fades from now on, until set again (DefaultFadeTime restores it).
	public void SetFadeTime(float fTime)
	{
		m_fFadeTime = fTime;
	}

	public void SetVisble(bool bVisible)
	{
		m_bTargetVisible = bVisible;
		m_bFading = false;
		m_fAlpha = bVisible ? 1.0f : 0.0f;
		ApplyAlpha();
		RaiseEndEvent();
	}

	private void Update()
	{
		if (!m_bFading)
		{
			return;
		}

		float fTarget = m_bTargetVisible ? 1.0f : 0.0f;
		float fStep = (m_fFadeTime > 0.0f) ? Time.unscaledDeltaTime / m_fFadeTime : 1.0f;
		m_fAlpha = Mathf.MoveTowards(m_fAlpha, fTarget, fStep);
		ApplyAlpha();

		if (m_fAlpha == fTarget)
		{
			m_bFading = false;
			RaiseEndEvent();
		}
	}

	private void ApplyAlpha()
	{
		if (_Renderer == null)
		{
			return;
		}

		_Renderer.enabled = m_fAlpha > 0.0f;
		if (_Renderer.enabled)
		{
			Color vColor = _Color;
			vColor.a = _Color.a * m_fAlpha;
			Util.SetMaterialColor(_Renderer.material, vColor);
		}
	}

	private void RaiseEndEvent()
	{
		if (m_bTargetVisible)
		{
			if (EventEndShowing != null)
			{
				EventEndShowing();
			}
		}
		else
		{
			if (EventEndHiding != null)
			{
				EventEndHiding();
			}
		}
	}
}
