/*
 * Emits one particle every _TimeInterval seconds, cycling its start rotation through _Angles in
 * degrees and wrapping after the last angle.
 */
using UnityEngine;

public class ParticleSystemStartRotation : MonoBehaviour
{
	public float[]	_Angles;
	public float	_TimeInterval;

	private int m_nAngleIndex;
	private ParticleSystem m_PSystem;

	void Start()
	{
		m_PSystem = GetComponent<ParticleSystem>();
		// With no particle system, nothing is ever scheduled.
		if( m_PSystem == false )
		{
			return;
		}

		EmitParticle();
	}
	
	private void EmitParticle()
	{
		m_PSystem.startRotation = _Angles[ m_nAngleIndex ] * Mathf.Deg2Rad;
		m_PSystem.Emit( 1 );
		
		m_nAngleIndex++;
	
		if( m_nAngleIndex == _Angles.Length )
		{
			m_nAngleIndex = 0;
		}
		
		// Rescheduling itself by name makes this a repeating timer that runs until the invoke is
		// cancelled.
		Invoke( "EmitParticle", _TimeInterval );
	}
}
