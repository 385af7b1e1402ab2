/*
 * Lets the player tilt the intro camera by dragging with the mouse, from the start of the intro
 * until the fly-into event. Releasing the button eases the tilt back to neutral. Each LateUpdate
 * applies the resulting offset rotation on top of the current local rotation.
 */
using UnityEngine;


public class IntroCameraRotation : MonoBehaviour
{	
	////////////////////////////////////////////////////////////////////
	// Attributes
	////////////////////////////////////////////////////////////////////
	private Transform 		m_coTransform;
	private bool			m_bEnabled;
	private bool			m_bGrabbed;
	private Vector3			m_vGrabPosition;
	private Quaternion		m_qRotation = Quaternion.identity;
	
	
	////////////////////////////////////////////////////////////////////
	// Callbacks
	////////////////////////////////////////////////////////////////////
	void Awake()
	{
		m_coTransform = transform;	
		
		Intro.EventIntroStarted += EvIntroStarted;
		Intro.EventIntroFlightFinished += EvIntroFlightFinished;
		Intro.EventIntroFlyInto += EventIntroFlyInto;
	}
	
	void OnDestroy()
	{
		Intro.EventIntroStarted -= EvIntroStarted;
		Intro.EventIntroFlightFinished -= EvIntroFlightFinished;
		Intro.EventIntroFlyInto -= EventIntroFlyInto;
	}
		
	void LateUpdate()
	{
		if (m_bEnabled)
		{
			if (Input.GetMouseButtonDown(0))
			{
				m_vGrabPosition = Input.mousePosition;
				m_bGrabbed = true;
			}		
			else if (Input.GetMouseButtonUp(0))
			{
				m_bGrabbed = false;
			}
			else if (Input.GetMouseButton(0))
			{
				Vector3 vDifference;
				
				vDifference = Input.mousePosition - m_vGrabPosition;
				// The drag is measured from the press point and divided by the screen size.
				// Dragging a full screen width to the right gives x = -1, which becomes a -15
				// degree roll, and dragging a full height upward gives -6 degrees of pitch.
				vDifference.x = -(vDifference.x / ScreenManager.Width);
				vDifference.y = (vDifference.y / ScreenManager.Height);
				
				Quaternion qMouseRotation = Quaternion.Euler(-vDifference.y*6.0f, 0.0f, vDifference.x*15.0f); 
				// Slerping by deltaTime*2 moves only part of the way each frame, so the offset
				// trails the drag smoothly instead of snapping to it.
				m_qRotation = Quaternion.Slerp(m_qRotation, qMouseRotation, Time.deltaTime*2.0f);
			}
		}
		
		if (!m_bGrabbed)
		{
			// Whenever the button is not held, including before the intro starts, the offset
			// decays toward identity.
			m_qRotation = Quaternion.Slerp(m_qRotation, Quaternion.identity, Time.deltaTime*2.0f);
		}

		// The offset is multiplied onto the existing local rotation every frame, so a non-identity
		// offset compounds over time rather than holding a fixed angle.
		m_coTransform.localRotation = m_qRotation * m_coTransform.localRotation;
	}
	
	////////////////////////////////////////////////////////////////////
	// Other Funtions
	////////////////////////////////////////////////////////////////////
	private void	EvIntroStarted()
	{
		m_bEnabled = true;
	}
	
	private void	EvIntroFlightFinished()
	{
		// Disabling the component stops LateUpdate entirely, whereas EventIntroFlyInto leaves it
		// running so the offset can still ease back to identity.
		enabled = false;
		m_bGrabbed = false;
	}
	
	private void	EventIntroFlyInto()
	{
		m_bEnabled = false;
		m_bGrabbed = false;
	}
}
