using System.Collections.Generic;
using UnityEngine;


public class MapLooper : MonoBehaviour 
{
	public Transform			_CameraTransform;
	public Transform[]			_LevelTiles;
	public Transform[]			_BossTiles;
	public Transform[]			_FinalTiles;
	
	public float				_ViewDistance;
	public float				_UpdateInterval	= 1.0f;
	
	public Vector3				_BossTileTranslation;
	public Vector3				_FinalTilesTranslation;
	
	public bool					_CombineTerrainTiles;
	public bool					_ReparentTerrainObjects;
	
	bool						m_LastLevelTile;
	bool						m_Boss;

	List<Transform>				m_AllTiles;
				
	bool						m_bInitialized;
	
	float						m_fBossTilesTargetScrollSpeed;
	float						m_fBossTilesScrollSpeed;
	float						m_fBossTilesScrollChangeVel;
	float						m_fBossTilesScrollSmoothTime;
	
	
	Dictionary<GameObject, List<GameObject>> m_SceneObjectsDictionary = new Dictionary<GameObject, List<GameObject>>();
	
	void Awake()
	{
		Stage.EventBossDestroyed += BossDestroyedEvent;//Must be in Awake to be called only once
	}
	
	void OnEnable()
	{
		Intro.EventIntroStarted += EvStartGame;
		Stage.EventStartGame += EvStartGame;		
	
		Stage.EventGameOver += EvGameOver;
		
		Stage.EventQuitGame += EvQuitGame;
		DialogGamePanel.EventBtnNextPressed += EvQuitGame;
	}
	
	void OnDisable()
	{
		Intro.EventIntroStarted -= EvStartGame;
		Stage.EventStartGame -= EvStartGame;		
	
		Stage.EventGameOver -= EvGameOver;

		Stage.EventQuitGame -= EvQuitGame;
		DialogGamePanel.EventBtnNextPressed -= EvQuitGame;
	}
	
	void SetupTiles()
	{		
		//Make associations to free tiles.
		AttachSceneObjects();
		
		foreach (Transform final_tile in _FinalTiles)
		{
			//Move off camera path.
			Vector3 pos = final_tile.position;
			pos.z += 1000;
			final_tile.position = pos;
			
			AttachObject(final_tile.gameObject, final_tile.position.z - 2.5f);
		}
	}
	
	void OnDestroy()
	{
		Stage.EventBossDestroyed -= BossDestroyedEvent;
	}
	
	// Use this for initialization
	void	Start()
	{
		if (QualityManager._ForceReparentObjects)
		{
			_ReparentTerrainObjects = true;
		}
			
		m_AllTiles = new List<Transform>(_LevelTiles);
		
		//Add as free tiles level tiles
		foreach (Transform level_tile in _LevelTiles)
		{
			m_SceneObjectsDictionary.Add(level_tile.gameObject, new List<GameObject>());
		}

		//As well as boss tiles.
		foreach (Transform boss_tile in _BossTiles)
		{
			m_SceneObjectsDictionary.Add(boss_tile.gameObject, new List<GameObject>());

			m_AllTiles.Add(boss_tile);
		}
		
		//and the final terrain tiles.
		foreach (Transform final_tile in _FinalTiles)
		{		
			m_SceneObjectsDictionary.Add(final_tile.gameObject, new List<GameObject>());

			m_AllTiles.Add(final_tile);
		}
		
		//The init only once, must avoid unnecessary set up
		SetupTiles();
	}
	
	// Update is called once per frame
	void Update () 
	{	
		if (Mathf.Abs(m_fBossTilesTargetScrollSpeed - m_fBossTilesScrollSpeed) > float.Epsilon)
		{
			float timeElapsed = Time.deltaTime;
			m_fBossTilesScrollSpeed = Mathf.SmoothDamp(m_fBossTilesScrollSpeed, m_fBossTilesTargetScrollSpeed,
				ref m_fBossTilesScrollChangeVel, m_fBossTilesScrollSmoothTime);
		
			foreach (Transform bossTile in _BossTiles)
			{
				Vector3 position = bossTile.position;
				position.z -= m_fBossTilesScrollSpeed * timeElapsed;
				bossTile.position = position;
			}
		}
	}
	
	void Init()
	{
		//Initialization
		foreach (Transform t in m_AllTiles)
		{
			ShowTile(t.gameObject, true);
			ShowTile(t.gameObject, false);
		}
		
		SetTiles();
		InvokeRepeating("SetTiles", _UpdateInterval, _UpdateInterval);
	}
	
	void SetTiles()
	{		
		float fTileViewDistance = _ViewDistance;
		
		if (Stage._IntroStage)
		{
			//intro updates angle later, ugly to have to hardcode x values
			//we need to project to the info sphere not to the camera (its weird due to perspective)
			Quaternion camRot = _CameraTransform.rotation;
			Vector3 rot = camRot.eulerAngles;
			float factor = Mathf.InverseLerp(45.0f, 80.0f, rot.x);
			fTileViewDistance = _ViewDistance = Mathf.Lerp(38.0f, 25.0f, factor);
		}
		
		fTileViewDistance *= ScreenManager.AspectMultiplier;
		
		if (!m_Boss)
		{					
			//Show tiles near to ship
			for (int i = 0; i < _LevelTiles.Length; ++i)
			{		
				if (Mathf.Abs(_LevelTiles[i].position.z - _CameraTransform.position.z) < fTileViewDistance)
				{
					ShowTile(_LevelTiles[i].gameObject, true);
					
					if (i == _LevelTiles.Length - 1) //If last tile, boss level start
					{
						if (!m_LastLevelTile && WrecksManager.singleton)
						{
							WrecksManager.singleton.NextSubStage();
						}
						
						//Also show boss tiles.
						foreach (Transform bossTile in _BossTiles)
						{
							if (!m_LastLevelTile)
							{
								ShowTile(bossTile.gameObject, true);
							}
						}
						
						m_LastLevelTile = true;
					}
				}
				else
				{
					ShowTile(_LevelTiles[i].gameObject, false);
				
					if (i == _LevelTiles.Length - 1 && m_LastLevelTile)
					{
						m_Boss = true;
						
						if (WrecksManager.singleton)
						{
							WrecksManager.singleton.NextSubStage();
						}
					}
				}
			}
		}
		else
		{
			//Recyle tiles behind ship
			for (int i = 0; i < _BossTiles.Length; ++i)
			{
				if (_CameraTransform.position.z - _BossTiles[i].position.z > fTileViewDistance)
				{
					_BossTiles[i].localPosition = _BossTiles[i].localPosition	
						+ (_BossTileTranslation * _BossTiles.Length);
					
					//Send signal when penultimate tile is refreshed... 
					//In stead of last. No, because trail renderers remain attached to the last tile
					//until destroyed.
					if (i == Mathf.Max(0, _BossTiles.Length - 3))
					{
						Stage.singleton.EndlessLoop();
					}
				}
			}			
		}
	}
	
	void ShowTile(GameObject tile, bool show)
	{
		//Do not disable if already disabled.
		if (tile.activeSelf != show)
		{
			ActivateTile(tile, show);
			
			List<GameObject> attachedObjects = m_SceneObjectsDictionary[tile];
			
			foreach (GameObject go in attachedObjects)
			{
				//Destroyed objects are also removed from the dictionary. This is just for extra safety.
				if (go)
				{
					ActivateTile(go, show);
				}
			}
		}
	}
	
	void AttachObject(GameObject game_object, float pos_z)
	{		
		if (game_object.activeInHierarchy)
		{
			//Get associated tile.	
			for (int i = 0; i < m_AllTiles.Count; i++)
			{
				Transform tile = m_AllTiles[i];
				if (pos_z <= tile.position.z + 10)
				{
					m_SceneObjectsDictionary[tile.gameObject].Add(game_object);
					break;
				}
			}		
		}
	}
	
	void AttachObject(Renderer rend)
	{
		AttachObject(rend.gameObject, rend.bounds.min.z);
	}
	
	void BossDestroyedEvent()
	{
		if (_BossTiles.Length > 0 && _FinalTiles.Length > 0)
		{
			//If endless stage stop repositioning!
			CancelInvoke("SetTiles");
			
			if (WrecksManager.singleton)
			{
				WrecksManager.singleton.NextSubStage();
			}
			
			//Sort bosstiles.
			int nBossTiles = _BossTiles.Length;
			Transform[] bossTiles = new Transform[nBossTiles];
			for (int i = 0; i < nBossTiles; ++i)
			{
				bossTiles[i] = _BossTiles[i];
			}
			
			for (int i = 0; i < nBossTiles; ++i)
			{
				for (int j = i + 1; j < nBossTiles; ++j)
				{
					if (bossTiles[j].position.z < bossTiles[i].position.z)
					{
						Transform tmpTile = bossTiles[i];
						bossTiles[i] = bossTiles[j];
						bossTiles[j] = tmpTile;
					}
				}
			}
			
			//Now the order is from the boss level start to the end of the stage.
			
			Vector3 bossTileScaledSize = Vector3.Scale(transform.lossyScale,_BossTileTranslation);
			Vector3 finalPositionOffset = bossTiles[nBossTiles-1].localPosition;
			bool useFinalTile = false;
			
			for (int i = 0; i < bossTiles.Length; ++i)
			{
				Transform tile = bossTiles[i];
				
				if (useFinalTile)
				{
					ShowTile(tile.gameObject, false);
				}
				else
				{
					Vector3 p;
					
					//Check half tile position for out of frustrum...
					p = tile.position - bossTileScaledSize*0.5f;
					if (p.z > Player.singleton.Position.z && !GameCamera.singleton.IsInsideFrustrum(p, 0.0f, false))
					{
						//if so, use boss tile until here. (So hide it).
						finalPositionOffset = tile.localPosition - _BossTileTranslation;
						ShowTile(tile.gameObject, false);
						useFinalTile =  true;
					}
					else
					{
						//Else test another half
						p += bossTileScaledSize*0.5f;

						if (p.z > Player.singleton.Position.z && !GameCamera.singleton.IsInsideFrustrum(p, 0.0f, false))
						{
							//If point is in half not visible.
							finalPositionOffset = tile.localPosition - _BossTileTranslation*0.5f;
							
							//Modify boss tile size so that it ends here.
							Vector3 scale = tile.localScale;
							scale.z *= 0.5f;
							tile.localScale = scale; 
							
							tile.localPosition -= _BossTileTranslation*0.25f;
					
							if (tile.renderer)
								tile.renderer.material.SetTextureScale("_MainTex", new Vector2(1.0f, 0.5f));
							
							useFinalTile =  true;
						}	
					}
				}
			}
			
			//Position the terrain end.
			for (int i = 0; i < _FinalTiles.Length; ++i)
			{
				_FinalTiles[i].localPosition = finalPositionOffset + _BossTileTranslation * (i + 1);
				ShowTile(_FinalTiles[i].gameObject, true);
			}
		}
	}
	
	void	AttachRenderers(GameObject go)
	{
		//First, get list of objects to destroy/deactivate (hide)
		if (go)
		{
			MeshRenderer[] rends = go.GetComponentsInChildren<MeshRenderer>();
			
			foreach (Renderer rend in rends)
			{
				if (rend.gameObject.activeInHierarchy && rend.gameObject.activeSelf)
				{
					AttachObject(rend);
				}
			}
			
			ParticleSystem[] particles = go.GetComponentsInChildren<ParticleSystem>();
			
			foreach (ParticleSystem particle in particles)
			{
				AttachObject(particle.gameObject, particle.transform.position.z - 2.5f);
			}
		}
	}
	
	void	AttachSceneObjects()
	{
		//Attach objects in the scene to be handled by the loop.
		GameObject terrain =  GameObject.Find("/Terrain");

		if (terrain)
		{
			AttachRenderers(terrain);
		}
		
		//Add intro
		terrain =  GameObject.Find("/Intro");
		AttachRenderers(terrain);
		
		///Add nebulas
		terrain =  GameObject.Find("/Bkg/Clouds");
		AttachRenderers(terrain);
		
		//Add Lights
		terrain =  GameObject.Find("/Lights");
		
		if (terrain)
		{
			Light[] lights = terrain.GetComponentsInChildren<Light>();
		
			foreach (Light light in lights)
			{
				StageLight sLight = light.gameObject.GetComponent<StageLight>();
			
				if (sLight == null)
				{
					Destroy(light);
				}
			}
			
			AttachRenderers(terrain);
		}
		
		//Add Asteroids from first tiles
		if (_ReparentTerrainObjects)
		{
			terrain =  GameObject.Find("/Bkg/Overlay");
			AttachRenderers(terrain);
		}

		Dictionary<GameObject, List<GameObject>>.Enumerator enumerator = m_SceneObjectsDictionary.GetEnumerator();
		
		bool activateVegetation = true;
		if (QualityManager._Selected != null)
		{
			activateVegetation = QualityManager._Selected._AnimatedVegetation;
		}
		
		while (enumerator.MoveNext())
		{			
			GameObject tile = enumerator.Current.Key;
			GameObject[] sceneObj = enumerator.Current.Value.ToArray();
			List<MeshFilter> lstMeshFilter = new List<MeshFilter>();
			
			//Fill list of mesh filters.
			int nObjs = sceneObj.Length;
			for (int j = 0; j < nObjs; ++j)
			{
				MeshFilter mf = sceneObj[j].GetComponent<MeshFilter>();
				WindNode windNode = sceneObj[j].GetComponent<WindNode>();
				
				if (mf)
				{
					if (!activateVegetation || windNode == null)
						lstMeshFilter.Add(mf);
				}
			}
			
			//re-parent all objects
			if (_ReparentTerrainObjects)
			{
				foreach (GameObject go in sceneObj)
				{
					go.transform.parent = tile.transform;
				}
			}

			if (_CombineTerrainTiles)
			{
				CombineMesh cm = TSingleton<CombineMesh>.singleton;
				cm.Combine(lstMeshFilter.ToArray(), tile.transform);
			}
		}
			
		//Attach Wave.
		terrain =  GameObject.Find("/Wave");
		
		if (terrain)
		{
			Enemy[] enemies = terrain.GetComponentsInChildren<Enemy>();
			foreach (Enemy enemy in enemies)
			{
				AttachObject(enemy.gameObject, enemy.transform.position.z - 2.5f);
			}
			
			Human[] humans = terrain.GetComponentsInChildren<Human>();
			foreach (Human human in humans)
			{
				AttachObject(human.gameObject, human.transform.position.z);
			}
			
			AttachRenderers(terrain);
		}
	}
	
	// BOSS Loop scroll funcs
	void SetBossLoopScrollSpeed(float[] param)
	{
		m_fBossTilesTargetScrollSpeed = param[0];
		m_fBossTilesScrollSmoothTime = param[1];
	}
	
	void DisableScroll()
	{
		if (m_fBossTilesScrollSpeed > 0.0f)
		{
			m_fBossTilesTargetScrollSpeed = 0.0f;
			m_fBossTilesScrollSmoothTime = 1.0f;
		}
	}
	
	void EvStartGame()
	{
		if (!m_bInitialized)
		{
			m_bInitialized = true;
			Init();
		}
	}
	
	void EvGameCompleted()
	{
		DisableScroll();
	}
	
	void EvGameOver()
	{
		DisableScroll();
	}
	
	void EvQuitGame()
	{
		DisableScroll();
	}
	
	public float GetEndlessStageLength()
	{
		return _BossTiles[_BossTiles.Length - 1].transform.position.z - _LevelTiles[0].transform.position.z;
	}
	
	void ActivateTile(GameObject tile, bool bActive)
	{
		if (QualityManager._ForceDisableTiles)
		{
			tile.SetActive(false);
		}
		else if (QualityManager._TilesActivation)
		{
			tile.SetActive(bActive);
		}
	}
}
