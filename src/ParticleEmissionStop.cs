/*
 * Stops particle emission and disables itself once its position is unchanged between two late
 * updates; until then it can keep its forward direction level.
 */
using UnityEngine;

public class ParticleEmissionStop : MonoBehaviour
{
	public bool	_FixUpOrientation;

	private Vector3 m_vLastPos;
	private bool m_bHasLastPos;
	private Transform m_CoTransform;

	void Start()
	{
		m_CoTransform = transform;
	}

	void LateUpdate()
	{
		// The first frame only records the position, so at least two frames are compared.
		if( m_bHasLastPos && m_CoTransform.position == m_vLastPos )
		{
			particleSystem.enableEmission = false;
			enabled = false;
		}

		m_vLastPos = m_CoTransform.position;
		m_bHasLastPos = true;

		if( _FixUpOrientation )
		{
			Vector3 vForward = m_CoTransform.forward;
			vForward.y = 0;
			m_CoTransform.rotation = Quaternion.LookRotation( vForward.normalized );
		}
	}
}
