/*
 * Blinks a GameObject by toggling its active state each interval until it has turned back on a set
 * number of times, then disables itself and raises EventStoppedBlinking. The component's enabled
 * flag is the blinking state: Awake clears it, and the public Start resets the timer and count and
 * sets it. Stop ends the blinking early and leaves the object active.
 */
using UnityEngine;

public class BlinkGameObject : MonoBehaviour
{
	public int	_NumBlinks = 3;
	public bool	_Loop = false;
	public float _TimeBtwBlink;
	public GameObject _GameObject;
	private float	m_fTimer = 0;
	private int		m_nCurrNumBlinks = 0;

	public event System.Action EventStoppedBlinking;
	
	public bool				IsBlinking
	{
		get { return enabled; }
	}
	
	//-----------------------------------------------
	
	private void	Awake()
	{
		// Using int.MaxValue as the count makes a looping blink effectively endless.
		if( _Loop ) _NumBlinks = int.MaxValue;
		enabled = false;
	}
	//-----------------------------------------------
	
	private void	Update()
	{
		m_fTimer += Time.deltaTime;
		if( m_fTimer >= _TimeBtwBlink )
		{
			_GameObject.SetActive( !_GameObject.activeSelf );
			m_fTimer = 0;
			
			// A blink counts on the off-to-on toggle, so with _NumBlinks 3 it stops after the
			// third turn-on, with the object visible.
			if( _GameObject.activeSelf )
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
	//-----------------------------------------------
	
	public void			Start()
	{
		m_nCurrNumBlinks = 0;
		m_fTimer = 0;
		enabled = true;
	}
	//-----------------------------------------------
	
	public void			Stop()
	{
		if( enabled )
		{
			_GameObject.SetActive( true );
			enabled = false;
			
			if( null != EventStoppedBlinking ) EventStoppedBlinking();
		}
	}
	//-----------------------------------------------
}
