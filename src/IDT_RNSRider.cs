/*
 * Moves this object along an IDT_RNS spline over time. Update advances a counter by _Speed per
 * second, passes it through _PositionCurve to get the spline parameter, and places the object
 * there. Play, Pause and Stop drive a small state machine, and Stop also disables the component.
 */
using UnityEngine;

public class IDT_RNSRider : MonoBehaviour
{
	public IDT_RNS _Spline;
	public float _Speed = 1;
	public AnimationCurve _PositionCurve;
	public bool _PlayOnStart;
	public bool _LookAlongPath;
	public float _LoopsToPlay;


	private IDT_Enums.ERNSRiderState m_EState = IDT_Enums.ERNSRiderState.STOPPED;

	private Transform m_CoTransform;

	private float m_fCurrentRelativePosition;

	private Vector3 m_vLastPosition;

	// Use this for initialization
	void Start()
	{
		m_CoTransform = transform;
		m_vLastPosition = m_CoTransform.position;

		if (_PlayOnStart)
		{
			m_EState = IDT_Enums.ERNSRiderState.PLAYING;
		}

		if(!_Spline)
		{
			Debug.LogError("Nie przypisano ścieżki RNS do obiektu " + gameObject.name);
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (m_EState == IDT_Enums.ERNSRiderState.PLAYING)
		{
			m_fCurrentRelativePosition += _Speed * Time.deltaTime;
			if(_LoopsToPlay != 0)
			{
				// A positive limit stops once the counter passes it, a negative one once it drops
				// below it, and zero never stops; clamping makes the final position exact.
				if((_LoopsToPlay > 0 && m_fCurrentRelativePosition > _LoopsToPlay) || (_LoopsToPlay < 0 && m_fCurrentRelativePosition < _LoopsToPlay))
				{
					m_fCurrentRelativePosition = _LoopsToPlay;
					Stop();
				}
			}

			m_CoTransform.position = _Spline.GetPosition(_PositionCurve.Evaluate(m_fCurrentRelativePosition));
		}

		if(_LookAlongPath)
		{
			// Faces a point one last-frame step ahead, so the facing follows recent movement; this
			// also runs while paused.
			m_CoTransform.LookAt(2 * m_CoTransform.position - m_vLastPosition);
			m_vLastPosition = m_CoTransform.position;
		}
	}

	public void Play()
	{
		switch (m_EState)
		{
			case IDT_Enums.ERNSRiderState.STOPPED:
				m_fCurrentRelativePosition = 0;
				m_EState = IDT_Enums.ERNSRiderState.PLAYING;
				enabled = true;
				break;

			case IDT_Enums.ERNSRiderState.PAUSED:
				m_EState = IDT_Enums.ERNSRiderState.PLAYING;
				break;
		}
	}

	public void Stop()
	{
		m_EState = IDT_Enums.ERNSRiderState.STOPPED;
		enabled = false;
	}

	public void Pause()
	{
		m_EState = IDT_Enums.ERNSRiderState.PAUSED;
	}
}
