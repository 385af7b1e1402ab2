// EnergyMesh: the mesh of the ship's energy shield. Visible fades it in or out over _FadeTime;
// EventEndHiding tells when it is fully hidden. ShipEquipment_EnergyShield drives _FxActive and the
// energy-left indicator (_EnergyLeftRenderer) itself.
using System;
using UnityEngine;

public class EnergyMesh : MonoBehaviour
{
	public Renderer _EnergyLeftRenderer;
	public ParticleSystem _FxActive;
	public float _FadeTime = 0.25f;

	public event Action EventEndHiding;

	private Renderer[] m_vRenderers;
	private float[] m_vMaxAlpha;
	private float m_fAlpha;
	private bool m_bVisible;

	public bool Visible
	{
		get { return m_bVisible; }
		set
		{
			// Setting false keeps the renderers on, so the fade-out stays visible until Update
			// turns them off at zero alpha.
			m_bVisible = value;
			if (m_bVisible)
			{
				EnableRenderers(true);
			}
			// Re-enables Update, which Awake and finished fades switch off, so each change of
			// Visible starts a new fade from the current alpha.
			enabled = true;
		}
	}

	void Awake()
	{
		m_vRenderers = GetComponentsInChildren<Renderer>(true);
		m_vMaxAlpha = new float[m_vRenderers.Length];
		for (int i = 0; i < m_vRenderers.Length; ++i)
		{
			Material mat = m_vRenderers[i].material;
			// The authored alpha becomes the full-fade value, so a material at 0.6 shows 0.3 at
			// half fade.
			m_vMaxAlpha[i] = mat != null ? mat.color.a : 1.0f;
		}

		// Starts fully hidden with Update idle until Visible is first set.
		m_fAlpha = 0.0f;
		ApplyAlpha();
		EnableRenderers(false);
		enabled = false;
	}

	void Update()
	{
		// With _FadeTime 0.25 and a 0.05 s frame the step is 0.2, so a fade takes five frames;
		// zero or less finishes in one frame.
		float fStep = _FadeTime > 0.0f ? Time.deltaTime / _FadeTime : 1.0f;

		if (m_bVisible)
		{
			m_fAlpha = Mathf.Min(1.0f, m_fAlpha + fStep);
			ApplyAlpha();
			if (m_fAlpha >= 1.0f)
			{
				enabled = false;
			}
		}
		else
		{
			m_fAlpha = Mathf.Max(0.0f, m_fAlpha - fStep);
			ApplyAlpha();
			if (m_fAlpha <= 0.0f)
			{
				EnableRenderers(false);
				enabled = false;
				if (EventEndHiding != null)
				{
					EventEndHiding();
				}
			}
		}
	}

	private void ApplyAlpha()
	{
		for (int i = 0; i < m_vRenderers.Length; ++i)
		{
			Material mat = m_vRenderers[i].material;
			if (mat != null)
			{
				Color color = mat.color;
				color.a = m_vMaxAlpha[i] * m_fAlpha;
				mat.color = color;
			}
		}
	}

	private void EnableRenderers(bool bEnable)
	{
		for (int i = 0; i < m_vRenderers.Length; ++i)
		{
			m_vRenderers[i].enabled = bEnable;
		}
	}
}
