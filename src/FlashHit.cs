using UnityEngine;

/// <summary>
/// Flashes an object's renderers in the flash colour when it is hit: FlashOnce lights them for the
/// given time, FlashPeriod blinks them the given number of times (lit for the time, then back for
/// the same time). Their own colours come back afterwards.
/// </summary>
public class FlashHit : MonoBehaviour
{
	// Empty: every renderer under this object.
	public Renderer[]	_Renderers;
	public Color		_FlashColor = Color.white;

	private Material[]	m_vMaterials;
	private Color[]		m_vColors;
	private float		m_fFlashTime;
	private float		m_fTimer;
	private int			m_nFlashesLeft;
	private bool		m_bLit;

	private void Awake()
	{
		if (_Renderers == null || _Renderers.Length == 0)
		{
			_Renderers = GetComponentsInChildren<Renderer>(true);
		}
		enabled = false;
	}

	public void FlashOnce(float fTime)
	{
		FlashPeriod(fTime, 1);
	}

	public void FlashPeriod(float fTime, int nNumFlashes)
	{
		if (nNumFlashes <= 0)
		{
			return;
		}

		if (m_bLit)
		{
			SetLit(false);
		}

		m_fFlashTime = fTime;
		m_nFlashesLeft = nNumFlashes;
		m_fTimer = fTime;
		SetLit(true);
		enabled = true;
	}

	private void Update()
	{
		m_fTimer -= Time.deltaTime;
		if (m_fTimer > 0.0f)
		{
			return;
		}

		if (m_bLit)
		{
			SetLit(false);
			--m_nFlashesLeft;
			if (m_nFlashesLeft <= 0)
			{
				enabled = false;
				return;
			}
		}
		else
		{
			SetLit(true);
		}
		m_fTimer = m_fFlashTime;
	}

	private void OnDisable()
	{
		if (m_bLit)
		{
			SetLit(false);
		}
	}

	private void SetLit(bool bLit)
	{
		if (bLit)
		{
			// The colours are taken when the flash starts, so changes made meanwhile are kept.
			CollectMaterials();
			for (int i = 0; i < m_vMaterials.Length; ++i)
			{
				if (m_vMaterials[i] != null)
				{
					Util.SetMaterialColor(m_vMaterials[i], _FlashColor);
				}
			}
		}
		else if (m_vMaterials != null)
		{
			for (int i = 0; i < m_vMaterials.Length; ++i)
			{
				if (m_vMaterials[i] != null)
				{
					Util.SetMaterialColor(m_vMaterials[i], m_vColors[i]);
				}
			}
		}
		m_bLit = bLit;
	}

	private void CollectMaterials()
	{
		System.Collections.Generic.List<Material> vMaterials = new System.Collections.Generic.List<Material>();
		foreach (Renderer coRenderer in _Renderers)
		{
			if (coRenderer != null)
			{
				vMaterials.AddRange(coRenderer.materials);
			}
		}

		m_vMaterials = vMaterials.ToArray();
		m_vColors = new Color[m_vMaterials.Length];
		for (int i = 0; i < m_vMaterials.Length; ++i)
		{
			if (m_vMaterials[i] != null)
			{
				m_vColors[i] = m_vMaterials[i].HasProperty("_Color") ? m_vMaterials[i].color : m_vMaterials[i].GetColor("_TintColor");
			}
		}
	}
}
