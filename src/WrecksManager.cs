// WrecksManager: drops falling wrecks onto the map as the camera travels (GameCamera reports the
// distance). The stage is split into sub-stages (MapLooper moves on at the level's last tile, at
// the boss and after the boss); each has its wreck prefabs and the camera travel between two drops.
// Nothing more is dropped once the level is completed.
using System;
using UnityEngine;

public class WrecksManager : MonoBehaviour
{
	[Serializable]
	public class SubStage
	{
		public GameObject[] _Wrecks = new GameObject[0];
		public float _Distance = 50.0f;			// camera travel between two drops; 0: none
	}

	public static WrecksManager singleton;

	public SubStage[] _SubStages = new SubStage[0];
	public float _SpawnAhead = 30.0f;			// drop point ahead of the camera
	public float _SpawnHeight = 10.0f;
	public float _SpawnWidth = 5.0f;			// drop point x within +- this of the camera

	private int m_nSubStage;
	private float m_fDistance;
	private bool m_bLevelCompleted;

	private SubStage Current
	{
		get
		{
			if (_SubStages == null || m_nSubStage < 0 || m_nSubStage >= _SubStages.Length)
			{
				return null;
			}
			return _SubStages[m_nSubStage];
		}
	}

	void Awake()
	{
		singleton = this;
	}

	void OnDestroy()
	{
		if (singleton == this)
		{
			singleton = null;
		}
	}

	public void AddDistance(float fDistance)
	{
		SubStage sub = Current;
		if (m_bLevelCompleted || sub == null || sub._Distance <= 0.0f || sub._Wrecks == null || sub._Wrecks.Length == 0)
		{
			return;
		}

		m_fDistance += fDistance;
		while (m_fDistance >= sub._Distance)
		{
			m_fDistance -= sub._Distance;
			DropWreck(sub);
		}
	}

	public void NextSubStage()
	{
		++m_nSubStage;
		m_fDistance = 0.0f;
	}

	public void onLevelCompleted()
	{
		m_bLevelCompleted = true;
	}

	private void DropWreck(SubStage sub)
	{
		GameObject prefab = sub._Wrecks[UnityEngine.Random.Range(0, sub._Wrecks.Length)];
		if (prefab == null || GameCamera.singleton == null)
		{
			return;
		}

		Vector3 vPos = GameCamera.singleton.Position;
		vPos.x += UnityEngine.Random.Range(-_SpawnWidth, _SpawnWidth);
		vPos.y = _SpawnHeight;
		vPos.z += _SpawnAhead;
		Instantiate(prefab, vPos, prefab.transform.rotation);
	}
}
