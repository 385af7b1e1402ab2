/*
 * Blinks a set of renderers by swapping their material color between an active and an inactive
 * color each interval, after an optional start delay. It stops once the active color has returned
 * a set number of times, then disables itself and raises EventStoppedBlinking. Every color written
 * has its alpha multiplied by the optional fade dialog's alpha. The enabled flag is the blinking
 * state: StartAnim sets it, and Awake and Stop clear it. Timer, IsActiveBlink and CurrentDelay
 * expose the phase values that the second StartAnim accepts.
 */
using System;
using UnityEngine;

public class BlinkRenderer : MonoBehaviour
{
	public int	_NumBlinks = 3;
	public bool	_Loop = false;
	public float _TimeBtwBlink;
	public GameObject _Root;
	public Renderer[] _Renderer;
	public DialogFadeInOut _FadeInOut;
	public float			_Delay = 0;
	
	private float	m_fTimer = 0;
	private float	m_fDelay = 0;
	private int		m_nCurrNumBlinks = 0;
	private bool	m_bActiveBlink = true;
	
	private Color	m_vColorActive;
	private Color	m_vColorNotActive;

	public event Action EventStoppedBlinking;
	
	public bool				IsBlinking
	{
		get { return enabled; }
	}
	
	public bool				IsActiveBlink
	{
		get { return m_bActiveBlink; }
	}
	
	public float			Timer
	{
		get { return m_fTimer; }
	}
	
	public float			CurrentDelay
	{
		get { return m_fDelay; }
	}
	
	//-----------------------------------------------
	
	private void	Awake()
	{
		if( _Loop ) _NumBlinks = int.MaxValue;
		enabled = false;
	}
	//-----------------------------------------------
	
	private void	Update()
	{
		// While the delay is positive the timer only counts down, and the frame that takes it to
		// zero or below does not advance the blink timer.
		if( m_fDelay <= 0.0f )
		{
			m_fTimer += Time.deltaTime;
			if( m_fTimer >= _TimeBtwBlink )
			{
				m_bActiveBlink = !m_bActiveBlink;
				Color vColor = ( m_bActiveBlink ? m_vColorActive : m_vColorNotActive );
				if( _FadeInOut )
				{
					vColor.a *= _FadeInOut.Alpha;
				}
				// Renderer.material gives each renderer its own material instance, so shared
				// materials are left unchanged.
				for( int i=0; i<_Renderer.Length; ++i )
					Util.SetMaterialColor( _Renderer[i].material, vColor );

				m_fTimer = 0;
				
				if( m_bActiveBlink )
				{
					m_nCurrNumBlinks ++;
					if( m_nCurrNumBlinks >= _NumBlinks )
					{
						enabled = false;
						if( null != EventStoppedBlinking ) EventStoppedBlinking();
					}
				}
			}
		}
		else
		{
			m_fDelay -= Time.deltaTime;
		}
	}
	//-----------------------------------------------
	
	public void			StartAnim( Color vColorActive, Color vColorNotActive )
	{
		m_vColorActive = vColorActive;
		m_vColorNotActive = vColorNotActive;
		m_nCurrNumBlinks = 0;
		m_fTimer = 0;
		m_fDelay = _Delay;
		enabled = true;
	}
	//-----------------------------------------------
	
	public void			StartAnim( float fTimer, bool bActive, Color vColorActive, Color vColorNotActive, float fDelay )
	{
		m_vColorActive = vColorActive;
		m_vColorNotActive = vColorNotActive;
		m_nCurrNumBlinks = 0;
		m_fTimer = fTimer;
		// Unlike the first overload, this one applies the colors at once and takes the delay from
		// its argument rather than from _Delay.
		m_bActiveBlink = bActive;
		m_fDelay = fDelay;
		
		Color vColor = ( m_bActiveBlink ? m_vColorActive : m_vColorNotActive );
		if( _FadeInOut )
		{
			vColor.a *= _FadeInOut.Alpha;
		}
		for( int i=0; i<_Renderer.Length; ++i )
			Util.SetMaterialColor( _Renderer[i].material, vColor );
		enabled = true;
	}
	//-----------------------------------------------
	
	public void			Stop()
	{
		if( enabled )
		{
			m_bActiveBlink = true;
			Color vColor = m_vColorActive;
			if( _FadeInOut )
			{
				vColor.a *= _FadeInOut.Alpha;
			}
			for( int i=0; i<_Renderer.Length; ++i )
				Util.SetMaterialColor( _Renderer[i].material, vColor );
			enabled = false;
			
			if( null != EventStoppedBlinking ) EventStoppedBlinking();
		}
	}
	//-----------------------------------------------
}
