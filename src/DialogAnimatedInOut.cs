/*
 * Plays Animation clips to show and hide a dialog, and tracks progress with a four-step state
 * cycle: HIDE, MOVE_IN, ACTIVE, MOVE_OUT. Setting Visible starts a clip in the configured
 * direction. When _CreateEvents is on, it also uses Invoke to schedule AnimEndShowing or
 * AnimEndHiding after the clip's playing time. Those methods snap the clip to its end, restore its
 * speed, settle the state and raise the end event. GoToEndAnimation and FastForward shorten a
 * running transition, while SetVisible skips it outright and cancels any scheduled end call.
 */
using UnityEngine;

public class DialogAnimatedInOut : DialogInOut {
	/// <summary>
	/// Range limits the Inspector slider to 0..1, but the code still handles a negative speed set
	/// from script by starting the clip at its end.
	/// </summary>
	[Range( 0, 1 )]		public float   _ClipShowSpeed 	= 1.0f;
	[Range( 0, 1 )]		public float   _ClipHideSpeed 	= 1.0f;
						public Animation _Animation		= null;
    					public AnimationClip _ClipShow		= null;
                        public AnimationClip _ClipHide      = null;
                        /// <summary>
                        /// Magnitude that FastForward gives the running clip; the sign is taken
                        /// from the clip's current speed.
                        /// </summary>
                        public float  _FastForwardSpeed = 2.0f;
                        /// <summary>
                        /// When false, nothing here schedules an end call, so the state stays in
                        /// MOVE_IN or MOVE_OUT until AnimEndShowing, AnimEndHiding,
                        /// GoToEndAnimation or SetVisible is called.
                        /// </summary>
                        public bool _CreateEvents       = false;

    /// <summary>
    /// States run in the order HIDE, MOVE_IN, ACTIVE, MOVE_OUT and back to HIDE; Visible reports
    /// true in every state except HIDE.
    /// </summary>
    protected enum EState
    {
        HIDE,
        MOVE_IN,
        ACTIVE,
        MOVE_OUT
    }

    protected EState            m_eState	   = EState.HIDE;
    protected Transform	        m_COTransform	= null;

    public override bool        Visible
	{
		get
		{
            return m_eState != EState.HIDE;
		}

		set
		{
            // Requests made while any clip is playing are ignored, so a running transition can't
            // be reversed midway.
            if( _Animation.isPlaying == false )
            {
                if( value == true )
                {
                    gameObject.SetActive( true );
                    // Showing starts only from HIDE; in any other state the call only makes sure
                    // the object is active.
                    if ( m_eState == EState.HIDE )
                    {
                        m_eState = EState.MOVE_IN;
                        // A negative speed plays the clip backward, so it has to start at its end.
                        if ( _ClipShowSpeed < 0.0f )
                        {
                            _Animation[_ClipShow.name].normalizedTime = 1.0f;
                        }
                        else
                        {
                            _Animation[_ClipShow.name].normalizedTime = 0.0f;
                        }
                        _Animation[_ClipShow.name].speed = _ClipShowSpeed;
                        _Animation[_ClipShow.name].enabled = true;

                        _Animation.clip = _ClipShow;
                        _Animation.Play();
                        // Sample applies the starting pose at once instead of waiting for the next
                        // animation update.
                        _Animation.Sample();

                        if ( _CreateEvents )
                        {
                            if ( _ClipShowSpeed != 0.0f )
                            {
                                // The delay is the clip's playing time at this speed, e.g. a 0.5 s
                                // clip at speed 0.5 ends after 1 s. Zero speed falls back to the
                                // plain clip length so there is no division by zero.
                                Invoke( "AnimEndShowing", _ClipShow.length / _ClipShowSpeed );
                            }
                            else
                            {
                                Invoke( "AnimEndShowing", _ClipShow.length );
                            }
                        }
                    }
                }
                else
                if( m_eState == EState.ACTIVE )
                {
                    m_eState = EState.MOVE_OUT;
                    if ( _ClipHideSpeed < 0.0f )
                    {
                        _Animation[_ClipHide.name].normalizedTime = 1.0f;
                    }
                    else
                    {
                        _Animation[_ClipHide.name].normalizedTime = 0.0f;
                    }
                    _Animation[_ClipHide.name].speed = _ClipHideSpeed;

                    _Animation.clip = _ClipHide;
                    _Animation.Play();
                    _Animation.Sample();

                    if ( _CreateEvents )
                    {
                        if ( _ClipHideSpeed != 0.0f )
                        {
                            Invoke( "AnimEndHiding", _ClipHide.length / _ClipHideSpeed );
                        }
                        else
                        {
                            Invoke( "AnimEndHiding", _ClipHide.length );
                        }
                    }
				}
			}
		}
	}


	public override bool        IsActive
	{
		get
		{
            return m_eState == EState.ACTIVE;
		}
	}


	protected override void 	Awake()
	{
		m_COTransform = transform;

		base.Awake();
	}

    public override void SetVisible(bool bVisible)
    {
        // Cancelling first keeps a scheduled end call from firing later and overwriting the state
        // set here.
        CancelInvoke( "AnimEndShowing" );
        CancelInvoke( "AnimEndHiding" );
        if (bVisible == true)
        {
            m_eState = EState.ACTIVE;
            gameObject.SetActive(true);
            // Places the show clip at 99 percent so the shown pose appears without playing the
            // transition.
            _Animation[_ClipShow.name].normalizedTime = 0.99f;
            _Animation.clip = _ClipShow;
            _Animation.Play();

            if (_EvEndShowing != null)
            {
                _EvEndShowing();
            }
        }
        else
        {
            m_eState = EState.HIDE;
            gameObject.SetActive(false);

            if (_EvEndHiding != null)
            {
                _EvEndHiding();
            }
        }
    }

    public override void ResetComponent()
    {
        SetVisible(false);
    }

    /// <summary>
    /// Completes a show. The current clip is moved to its final frame in its playback direction and
    /// sampled, the show clip is stopped, and the speed is reset to the configured value, which
    /// undoes FastForward. The state is set to ACTIVE before the event is raised.
    /// </summary>
    public void AnimEndShowing()
    {
        CancelInvoke( "AnimEndShowing" );
        if( _Animation.isPlaying )
        {
            // Positive speed finishes at normalized time 1; reverse playback finishes at 0.
            if( _Animation[ _Animation.clip.name ].speed > 0.0f )
            {
                _Animation[ _Animation.clip.name ].normalizedTime = 1.0f;
            }
            else
            {
                _Animation[ _Animation.clip.name ].normalizedTime = 0.0f;
            }
            _Animation.Sample();
        }
        _Animation.Stop( _ClipShow.name );
        if( _Animation.clip == _ClipShow )
        {
            _Animation[ _Animation.clip.name ].speed = _ClipShowSpeed;
        }
        else
        {
            _Animation[ _Animation.clip.name ].speed = _ClipHideSpeed;
        }

        m_eState = EState.ACTIVE;

        if( _EvEndShowing != null )
        {
            _EvEndShowing();
        }
    }

    /// <summary>
    /// Mirrors AnimEndShowing for the hide clip; the object is deactivated only after _EvEndHiding
    /// runs, so listeners still see it active.
    /// </summary>
    public void AnimEndHiding()
    {
        CancelInvoke( "AnimEndHiding" );
        if( _Animation.isPlaying )
        {
            if( _Animation[ _Animation.clip.name ].speed > 0.0f )
            {
                _Animation[ _Animation.clip.name ].normalizedTime = 1.0f;
            }
            else
            {
                _Animation[ _Animation.clip.name ].normalizedTime = 0.0f;
            }
            _Animation.Sample();
        }
        _Animation.Stop( _ClipHide.name );
        if( _Animation.clip == _ClipShow )
        {
            _Animation[ _Animation.clip.name ].speed = _ClipShowSpeed;
        }
        else
        {
            _Animation[ _Animation.clip.name ].speed = _ClipHideSpeed;
        }

        m_eState = EState.HIDE;

        if( _EvEndHiding != null )
        {
            _EvEndHiding();
        }

        gameObject.SetActive( false );
    }

    /// <summary>
    /// Acts only during a transition; in HIDE or ACTIVE it does nothing.
    /// </summary>
    public override void GoToEndAnimation()
    {
        if (m_eState == EState.MOVE_IN)
        {
            AnimEndShowing();
        }
        else if (m_eState == EState.MOVE_OUT)
        {
            AnimEndHiding();
        }
    }

    public override void FastForward()
    {
        if (_Animation.isPlaying)
        {
            // Keeps the playback direction: a speed of -0.5 with _FastForwardSpeed 2 becomes -2.
            // AnimEndShowing and AnimEndHiding later restore the configured speed.
            _Animation[_Animation.clip.name].speed = Mathf.Sign(_Animation[_Animation.clip.name].speed) * _FastForwardSpeed;
        }
    }
}
