// FxNoEmitDestroy: removes an effect once none of its particle systems emits or shows a particle
// any more, and tells EventFxDestroyed first.
using System;
using UnityEngine;

public class FxNoEmitDestroy : MonoBehaviour
{
	public event Action EventFxDestroyed;

	private ParticleSystem[] m_vSystems;
	private bool m_bDestroyed;

	void Start()
	{
		m_vSystems = GetComponentsInChildren<ParticleSystem>();
	}

	void LateUpdate()
	{
		if (m_bDestroyed || m_vSystems == null)
		{
			return;
		}

		foreach (ParticleSystem ps in m_vSystems)
		{
			if (ps != null && (ps.particleCount > 0 || (ps.isPlaying && ps.enableEmission)))
			{
				return;
			}
		}

		m_bDestroyed = true;
		if (EventFxDestroyed != null)
		{
			EventFxDestroyed();
		}
		Destroy(gameObject);
	}
}
