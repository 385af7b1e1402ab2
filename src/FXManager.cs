using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the short particle effects of the fight from pools: hit effects and muzzle effects by
/// index (bullets keep the index + 1, 0 meaning none), and any effect prefab by reference
/// (EmitFX). Each pool holds _PoolSize copies of its prefab under this object and reuses them in
/// turn: the oldest copy is moved to the new place and started again. The quality setting can
/// turn the hit effects off.
/// </summary>
public class FXManager : TSingleton<FXManager>
{
	public GameObject[]	_HitFxPrefabs;
	public GameObject[]	_FireFxPrefabs;
	public int			_PoolSize = 8;

	private class FxPool
	{
		public GameObject	m_goPrefab;
		public GameObject[]	m_vItems;
		public float[]		m_vInitVolumes;
		public int			m_nNext;
	}

	private FxPool[] m_vHitPools;
	private FxPool[] m_vFirePools;
	private Dictionary<GameObject, FxPool> m_vEmitPools = new Dictionary<GameObject, FxPool>();

	protected override void Awake()
	{
		base.Awake();

		if (this == singleton)
		{
			m_vHitPools = new FxPool[_HitFxPrefabs != null ? _HitFxPrefabs.Length : 0];
			m_vFirePools = new FxPool[_FireFxPrefabs != null ? _FireFxPrefabs.Length : 0];
		}
	}

	/// <summary>
	/// Turns an effect object on or off (a press-here marker, a looping effect); null is ignored.
	/// Turned on, its particles start again.
	/// </summary>
	public static void SetFxEnabled(bool bEnabled, GameObject goFx)
	{
		if (goFx == null)
		{
			return;
		}

		goFx.SetActive(bEnabled);
		if (bEnabled)
		{
			foreach (ParticleSystem coParticles in goFx.GetComponentsInChildren<ParticleSystem>())
			{
				coParticles.Play();
			}
		}
	}

	// Where a bullet hits or ends; the effect takes the bullet's rotation.
	public void HitFX(int nIndex, Bullet coBullet, bool doplaySounds = true)
	{
		if (coBullet == null || !HitFxAllowed)
		{
			return;
		}
		Spawn(GetPool(m_vHitPools, _HitFxPrefabs, nIndex), coBullet.RealPosition, coBullet.Rotation, doplaySounds);
	}

	public void HitFX(int nIndex, Vector3 vPosition)
	{
		if (!HitFxAllowed)
		{
			return;
		}
		Spawn(GetPool(m_vHitPools, _HitFxPrefabs, nIndex), vPosition, Quaternion.identity, true);
	}

	public void FireFX(int nIndex, Vector3 vPosition, Quaternion qRotation)
	{
		Spawn(GetPool(m_vFirePools, _FireFxPrefabs, nIndex), vPosition, qRotation, true);
	}

	public void EmitFX(GameObject goPrefab, Vector3 vPosition)
	{
		if (goPrefab == null)
		{
			return;
		}

		FxPool cPool;
		if (!m_vEmitPools.TryGetValue(goPrefab, out cPool))
		{
			cPool = CreatePool(goPrefab);
			m_vEmitPools.Add(goPrefab, cPool);
		}
		Spawn(cPool, vPosition, goPrefab.transform.rotation, true);
	}

	private bool HitFxAllowed
	{
		get { return QualityManager._Selected == null || QualityManager._Selected._EnableHitFx; }
	}

	private FxPool GetPool(FxPool[] vPools, GameObject[] vPrefabs, int nIndex)
	{
		if (vPools == null || vPrefabs == null || nIndex < 0 || nIndex >= vPrefabs.Length || nIndex >= vPools.Length || vPrefabs[nIndex] == null)
		{
			return null;
		}

		if (vPools[nIndex] == null)
		{
			vPools[nIndex] = CreatePool(vPrefabs[nIndex]);
		}
		return vPools[nIndex];
	}

	private FxPool CreatePool(GameObject goPrefab)
	{
		FxPool cPool = new FxPool();
		cPool.m_goPrefab = goPrefab;
		cPool.m_vItems = new GameObject[Mathf.Max(_PoolSize, 1)];
		for (int i = 0; i < cPool.m_vItems.Length; ++i)
		{
			cPool.m_vItems[i] = CreateItem(goPrefab);
		}

		// The prefab's volumes, scaled by the sound setting when played.
		AudioSource[] vSources = cPool.m_vItems[0].GetComponentsInChildren<AudioSource>(true);
		cPool.m_vInitVolumes = new float[vSources.Length];
		for (int i = 0; i < vSources.Length; ++i)
		{
			cPool.m_vInitVolumes[i] = vSources[i].volume;
		}
		return cPool;
	}

	private GameObject CreateItem(GameObject goPrefab)
	{
		GameObject goItem = (GameObject)Instantiate(goPrefab);
		goItem.transform.parent = transform;
		goItem.SetActive(false);
		return goItem;
	}

	private void Spawn(FxPool cPool, Vector3 vPosition, Quaternion qRotation, bool bPlaySounds)
	{
		if (cPool == null)
		{
			return;
		}

		// A copy that destroyed itself (an effect that removes itself when done) is made again.
		GameObject goItem = cPool.m_vItems[cPool.m_nNext];
		if (goItem == null)
		{
			goItem = CreateItem(cPool.m_goPrefab);
			cPool.m_vItems[cPool.m_nNext] = goItem;
		}
		cPool.m_nNext = (cPool.m_nNext + 1) % cPool.m_vItems.Length;

		goItem.SetActive(false);
		goItem.transform.position = vPosition;
		goItem.transform.rotation = qRotation;
		goItem.SetActive(true);

		foreach (ParticleSystem coParticles in goItem.GetComponentsInChildren<ParticleSystem>())
		{
			coParticles.Clear();
			coParticles.Play();
		}

		AudioSource[] vSources = goItem.GetComponentsInChildren<AudioSource>(true);
		for (int i = 0; i < vSources.Length; ++i)
		{
			if (bPlaySounds && vSources[i].clip != null)
			{
				float fInitVolume = (i < cPool.m_vInitVolumes.Length) ? cPool.m_vInitVolumes[i] : 1.0f;
				vSources[i].volume = fInitVolume * GameSettings.SfxVolume;
				vSources[i].Play();
			}
			else
			{
				vSources[i].Stop();
			}
		}
	}
}
