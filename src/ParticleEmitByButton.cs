/*
 * While the primary mouse button is held, emits one particle per frame from this object's particle
 * system, looked up lazily.
 */
using UnityEngine;

public class ParticleEmitByButton : MonoBehaviour
{
	private ParticleSystem m_coParticleSystem;
	
	private ParticleSystem CoParticleSystem
	{
		get
		{
			if( m_coParticleSystem == null )
			{
				m_coParticleSystem = GetComponent<ParticleSystem>();
			}
			
			return m_coParticleSystem;
		}
	}
	
	void Update()
	{
		if( Input.GetMouseButton( 0 ) && CoParticleSystem != null )
		{
			CoParticleSystem.Emit( 1 );
		}
	}
}
