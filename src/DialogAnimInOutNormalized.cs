/*
 * Plays a show and hide transition by setting an animation clip's normalized time from a timer,
 * with the clip's own playback speed held at zero. The timer advances by unscaled time times
 * _SpeedFactor: up toward the clip length while fading in, and down to zero while fading out.
 * Visible starts or reverses a fade from the current timer, so an interrupted fade continues from
 * where it stopped. After fading out, the object is deactivated two frame ends later unless it was
 * shown again meanwhile. SetVisible jumps straight to the end pose and fires the end event.
 */
using UnityEngine;
using System.Collections;

public class DialogAnimInOutNormalized : DialogInOut
{
	protected enum EState
	{
		HIDE_GLOW,
		FADE_IN_GLOW,
		ACTIVE_GLOW,
		FADE_OUT_GLOW
	}

	public Animation _Animation;
	
	public float _SpeedFactor = 1.0f;
	
	protected EState m_eState = EState.HIDE_GLOW;
	private float m_fTimer = 0;
	private float m_fAnimationLength = 0;
	private string m_strClipName = string.Empty;
	
	public override bool Visible
	{
		get
		{
			// Counts as visible during both fades as well as when fully shown.
			return m_eState != EState.HIDE_GLOW;
		}
		set
		{
			if ( value )
			{
				gameObject.SetActive(true);
				
				// The timer is not reset. For example, fading in after a fade-out stopped at 0.3
				// of a 1-second clip starts at 0.3.
				if ( m_eState == EState.HIDE_GLOW || m_eState == EState.FADE_OUT_GLOW )
				{
					_Animation.Play();
					m_eState = EState.FADE_IN_GLOW;
					SetAnimationTime( m_fTimer / m_fAnimationLength );
				}
			}
			else
			{
				if ( m_eState == EState.ACTIVE_GLOW || m_eState == EState.FADE_IN_GLOW )
				{
					_Animation.Play();
					m_eState = EState.FADE_OUT_GLOW;
					SetAnimationTime( m_fTimer / m_fAnimationLength );
				}
			}
		}
	}
	
	public override bool IsActive
	{
		get
		{
			return m_eState == EState.ACTIVE_GLOW;
		}
	}
	
	protected override void Awake()
	{
		m_fAnimationLength = _Animation.clip.length;	
		
		m_strClipName = _Animation.clip.name;
		// Zero speed stops the clip from advancing on its own, so only SetAnimationTime moves it.
		_Animation[m_strClipName].normalizedSpeed = 0.0f;
		
		base.Awake();
	}
	
	private void Update()
	{
		switch( m_eState )
		{
			case EState.HIDE_GLOW:
				break;
			case EState.FADE_IN_GLOW:
				UpdateFadeInGlow();
				break;
			case EState.ACTIVE_GLOW:
				UpdateActive();
				break;
			case EState.FADE_OUT_GLOW:
				UpdateFadeOutGlow();
				break;
		}
	}
	
	private void UpdateFadeOutGlow()
	{
		m_fTimer -= Time.unscaledDeltaTime * _SpeedFactor;
		
		if ( m_fTimer > 0.0f )
		{
			SetAnimationTime( m_fTimer / m_fAnimationLength );
		}
		else
		{
			// _EvPreEndHiding fires before the final pose is sampled and before the state becomes
			// HIDE_GLOW.
			if ( _EvPreEndHiding != null )
				_EvPreEndHiding();
			
			m_fTimer = 0.0f;
			SetAnimationTime( 0.0f );
			_Animation.Sample();
			_Animation.Stop();
			
			m_eState = EState.HIDE_GLOW;
			StartCoroutine(FadeOutGlowFinished());
		}
	}
	
	private IEnumerator FadeOutGlowFinished()
	{
		// It waits two frame ends and then deactivates only if the state is still HIDE_GLOW.
		// Showing the dialog again in that window stops the deactivation and skips _EvEndHiding.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if ( m_eState != EState.HIDE_GLOW )
			yield break;
		gameObject.SetActive( false );
		
		if ( _EvEndHiding != null )
			_EvEndHiding();
	}
	
	private void UpdateFadeInGlow()
	{
		m_fTimer += Time.unscaledDeltaTime * _SpeedFactor;
		
		if ( m_fTimer < m_fAnimationLength )
		{
			SetAnimationTime( m_fTimer / m_fAnimationLength );
		}
		else
		{
			// The timer is clamped to the clip length so a later fade-out starts from the fully
			// shown pose.
			m_fTimer = m_fAnimationLength;
			SetAnimationTime( 1.0f );
			_Animation.Sample();
			_Animation.Stop();
			m_eState = EState.ACTIVE_GLOW;
			
			if ( _EvEndShowing != null )
				_EvEndShowing();
		}
	}
	
	/// <summary>
	/// Empty hook that subclasses can override; it runs every frame while fully shown.
	/// </summary>
	protected virtual void UpdateActive()
	{
	}
	
	private void SetAnimationTime( float fNormalizedTime )
	{
		_Animation[m_strClipName].normalizedTime = fNormalizedTime;
	}

	public override void SetVisible( bool bVisible )
	{
		// Playing, sampling and stopping applies the end pose on this frame without a fade. The
		// timer is set to match, so a later fade starts from this state.
		if ( bVisible )
		{
			_Animation.Play();
			SetAnimationTime( 1.0f );
			_Animation.Sample();
			_Animation.Stop();
			
			m_eState = EState.ACTIVE_GLOW;
			
			gameObject.SetActive(true);
			
			m_fTimer = m_fAnimationLength;
			
			if ( _EvEndShowing != null )
				_EvEndShowing();
		}
		else
		{
			_Animation.Play();
			SetAnimationTime( 0.0f );
			_Animation.Sample();
			_Animation.Stop();
			
			m_eState = EState.HIDE_GLOW;
			
			gameObject.SetActive(false);
			
			m_fTimer = 0.0f;
			
			if ( _EvEndHiding != null )
				_EvEndHiding();
		}
	}
	
	public override void ResetComponent()
	{
		// Hides at once and fires _EvEndHiding, the same as SetVisible(false).
		SetVisible( false );
	}

	[ContextMenu("Find Animation")]
	public void FindRenderers()
	{
		_Animation = gameObject.GetComponentInChildren<Animation>();
	}
}
