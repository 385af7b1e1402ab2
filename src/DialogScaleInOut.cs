/*
 * The state decides what Update does each frame, and m_fTimer holds the progress from 0 (hidden)
 * to _FadeInOutTime (full scale). The Visible setter only switches the state, and Update then does
 * the timed scaling. Because the timer is kept when the direction flips, reversing halfway goes on
 * from the current size. Init runs lazily, so a call to Visible or SetVisible before Awake still
 * captures the starting scale. An end event fires only when a scale-in or scale-out completes, or
 * from SetVisible at once.
 */
using UnityEngine;

/// <summary>
/// Shows and hides a dialog (or a component) by scaling it from nothing up to its own scale and
/// back, on unscaled time; the scale-based sibling of DialogFadeInOut. Hidden, its object is
/// inactive. DialogBounceScaleInOut bends the scale-in with a curve through the virtuals.
/// </summary>
public class DialogScaleInOut : DialogInOut
{
	[Header("Dialog Scale In/Out")]
	public float _FadeInOutTime = 0.3f;

	protected enum EState
	{
		HIDE_SCALE,
		SCALE_IN,
		ACTIVE,
		SCALE_OUT,
	}

	/// <summary>
	/// Starts shown, which matches Init setting the timer to its full value.
	/// </summary>
	protected EState	m_eState = EState.ACTIVE;
	protected float		m_fTimer;
	protected Vector3	m_vInitScale = Vector3.one;
	protected Transform	m_COTransform;

	private bool		m_bInitPerformed;

	public override bool Visible
	{
		get
		{
			// Still true during SCALE_OUT, until the scale-out ends and the state becomes
			// HIDE_SCALE.
			return m_eState != EState.HIDE_SCALE && gameObject.activeSelf;
		}
		set
		{
			Init();
			if (value)
			{
				gameObject.SetActive(true);
				// Going from SCALE_OUT to SCALE_IN keeps m_fTimer, so the scale grows again from
				// its current size.
				if (m_eState == EState.HIDE_SCALE || m_eState == EState.SCALE_OUT)
				{
					m_eState = EState.SCALE_IN;
				}
			}
			else
			{
				if (m_eState == EState.ACTIVE || m_eState == EState.SCALE_IN)
				{
					m_eState = EState.SCALE_OUT;
				}
			}
		}
	}

	public override bool IsActive
	{
		get { return m_eState == EState.ACTIVE; }
	}

	public override float FadeTime
	{
		get { return _FadeInOutTime; }
		set
		{
			if (_FadeInOutTime > 0.0f)
			{
				// Keeps the same fraction of the transition: timer 0.15 of 0.3, with a new time of
				// 0.6, becomes 0.3, still halfway. With a time of zero the timer is left as it is.
				m_fTimer = (m_fTimer / _FadeInOutTime) * value;
			}
			_FadeInOutTime = value;
		}
	}

	protected override void Awake()
	{
		Init();

		base.Awake();
	}

	private void Init()
	{
		if (!m_bInitPerformed)
		{
			m_COTransform = transform;
			// Read only once, so a scale set on the object after Init is not used as the full
			// size.
			m_vInitScale = m_COTransform.localScale;
			m_fTimer = _FadeInOutTime;
			m_bInitPerformed = true;
		}
	}

	private void Update()
	{
		switch (m_eState)
		{
			case EState.SCALE_IN:
				UpdateScaleIn();
				break;

			case EState.SCALE_OUT:
				UpdateScaleOut();
				break;
		}
	}

	protected virtual void UpdateScaleIn()
	{
		m_fTimer += Time.unscaledDeltaTime;
		if (m_fTimer < _FadeInOutTime)
		{
			// With a time of 0.3 and the timer at 0.1, the object is shown at a third of its
			// starting scale.
			SetScale(m_fTimer / _FadeInOutTime);
		}
		else
		{
			m_fTimer = _FadeInOutTime;
			SetScale(1.0f);

			m_eState = EState.ACTIVE;

			if (_EvEndShowing != null)
			{
				_EvEndShowing();
			}
		}
	}

	protected virtual void UpdateScaleOut()
	{
		m_fTimer -= Time.unscaledDeltaTime;
		if (m_fTimer > 0.0f)
		{
			SetScale(m_fTimer / _FadeInOutTime);
		}
		else
		{
			m_fTimer = 0.0f;
			SetScale(0.0f);

			m_eState = EState.HIDE_SCALE;

			if (_EvEndHiding != null)
			{
				_EvEndHiding();
			}

			// Deactivating the object after the end event stops Update until the object is shown
			// again.
			gameObject.SetActive(false);
		}
	}

	protected virtual void SetScale(float fScale)
	{
		m_COTransform.localScale = m_vInitScale * fScale;
	}

	// At once, with the end event.
	public override void SetVisible(bool bVisible)
	{
		Init();
		if (bVisible)
		{
			m_fTimer = _FadeInOutTime;
			SetScale(1.0f);
			m_eState = EState.ACTIVE;
			gameObject.SetActive(true);

			if (_EvEndShowing != null)
			{
				_EvEndShowing();
			}
		}
		else
		{
			m_fTimer = 0.0f;
			SetScale(0.0f);
			m_eState = EState.HIDE_SCALE;
			gameObject.SetActive(false);

			if (_EvEndHiding != null)
			{
				_EvEndHiding();
			}
		}
	}

	public override void FastForward()
	{
		switch (m_eState)
		{
			case EState.SCALE_IN:
				// The timer is set to the end, so the Update call finishes the transition and
				// raises its end event in the same call.
				m_fTimer = _FadeInOutTime;
				UpdateScaleIn();
				break;

			case EState.SCALE_OUT:
				m_fTimer = 0.0f;
				UpdateScaleOut();
				break;
		}
	}

	public override void ResetComponent()
	{
		SetVisible(false);
	}
}
