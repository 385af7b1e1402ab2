/*
 * Slides a transform between two positions, local or world, with the same four-state pattern as
 * the fade component: Visible starts an animated move, SetVisible and FadeTime jump to a pose, and
 * Update advances the timer in unscaled time. Progress is passed through _Anim and scaled along a
 * direction vector cached from the two endpoints, and the inherited callbacks fire when a move
 * finishes.
 */
using UnityEngine;

public class ObjectMoveFromTo : ObjectInOut {
	[Header("Animation Settings")]
	public float _MoveTime		= 0.5f;
	public AnimationCurve _Anim	= AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

	public Vector3 _PositionFrom;
	public Vector3 _PositionTo;
	public bool _LocalCoordinateSystem	= true;
	public bool _DeactivateObjectOnHide = false;
	protected enum EState {
		HIDE,
		MOVE_IN,
		ACTIVE,
		MOVE_OUT
	}
	protected EState m_eState;
	
	protected float m_fTimer;

	protected Transform m_COTransform;
	/// <summary>
	/// Cached in Awake and SetFromTo; editing _PositionFrom or _PositionTo directly leaves it
	/// unchanged, so endpoints are changed through SetFromTo.
	/// </summary>
	protected Vector3 m_vDir;

	public override float FadeTime {
		get { return m_fTimer / _MoveTime; }
		set {
            value = Mathf.Clamp01(value);
            m_fTimer = value * _MoveTime;
            if (value == 0.0f) {
                m_eState = EState.HIDE;
			} else if(value == 1.0f) {
                m_eState = EState.ACTIVE;
			} else {
                m_eState = EState.MOVE_IN;
            }
			enabled = false;
			SetPos(value);
		}
	}
	public override bool Visible {
		get { return (m_eState != EState.HIDE); }
		set 
		{ 
			if(value == true) {
				gameObject.SetActive(true);
				if(m_eState == EState.HIDE || m_eState == EState.MOVE_OUT) {
					m_eState = EState.MOVE_IN;
				}
			}
			else {
                if (m_eState == EState.ACTIVE || m_eState == EState.MOVE_IN) {
					m_eState	= EState.MOVE_OUT;
				}
			}
			
			enabled	= true;
		}
	}

	public override bool IsActive {
		get {
			return (m_eState == EState.ACTIVE);
		}
	}

	protected override void Awake() {
		m_COTransform	= transform;

		m_vDir	= _PositionTo - _PositionFrom;

		base.Awake();
	}

	void Update() {
		switch(m_eState) {
			case EState.HIDE :
				enabled	= false;
				break;
			case EState.MOVE_IN :
				UpdateMoveIn();
				break;
			case EState.ACTIVE :
				// Unlike the fade component, reaching ACTIVE also turns Update off.
				enabled	= false;
				break;
			case EState.MOVE_OUT :
				UpdateMoveOut();
				break;
		}
	}

	private void UpdateMoveOut() {
        m_fTimer	-= Time.unscaledDeltaTime;
		if(m_fTimer > 0.0f) {
            SetPos(m_fTimer / _MoveTime);
        }
		else {
			m_fTimer			= 0.0f;
            SetPos(0.0f);
			m_eState			= EState.HIDE;
			// When _DeactivateObjectOnHide is false this re-enables the object rather than leaving
			// its active state alone.
			gameObject.SetActive(!_DeactivateObjectOnHide);

			if(_EvEndHiding != null) {
				_EvEndHiding();
			}
        }
	}

	private void UpdateMoveIn() {
        m_fTimer        += Time.unscaledDeltaTime;
        if(m_fTimer < _MoveTime) {           
            SetPos(m_fTimer / _MoveTime);
        }
        else {
			m_fTimer        = _MoveTime;
            SetPos(1.0f);
			m_eState		= EState.ACTIVE;
			if(_EvEndShowing != null) {
				_EvEndShowing();
			}
        }
	}

	protected virtual void SetPos(float fPos) {
		if(_LocalCoordinateSystem) {
			// From (0,0,0) to (10,0,0) with the linear curve, fPos 0.5 gives x = 5; a curve that
			// overshoots 1 moves past _PositionTo.
			m_COTransform.localPosition	= _PositionFrom + (m_vDir * _Anim.Evaluate(fPos));
		}
		else {
			m_COTransform.position		= _PositionFrom + (m_vDir * _Anim.Evaluate(fPos));
		}
	}

	/// <summary>
	/// Interpolates linearly, ignoring _Anim and leaving state and timer unchanged; Vector3.Lerp
	/// clamps fPercent to 0..1.
	/// </summary>
	public virtual void SetPosNow(float fPercent) {
		if(_LocalCoordinateSystem) {
			m_COTransform.localPosition	= Vector3.Lerp(_PositionFrom, _PositionTo, fPercent);
		}
		else {
			m_COTransform.position		= Vector3.Lerp(_PositionFrom, _PositionTo, fPercent);
		}
	}

	public override void SetVisible(bool bVisible) {
		if(bVisible) {
			SetPos(1.0f);
			m_eState        = EState.ACTIVE;
			gameObject.SetActive(true);
			m_fTimer        = _MoveTime;
		}
		else {
			SetPos(0.0f);
			m_eState        = EState.HIDE;
			gameObject.SetActive(!_DeactivateObjectOnHide);
			m_fTimer        = 0.0f;
		}
	}

	public override void ResetComponent() {
		SetVisible(false);
	}

	public void SetFromTo(Vector3 vFrom, Vector3 vTo) {
		_PositionFrom	= vFrom;
		_PositionTo		= vTo;
		m_vDir			= _PositionTo - _PositionFrom;
	}
}
