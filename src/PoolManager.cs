/*
 * Creates and removes enemies, bullets and other objects by plain Instantiate and Destroy,
 * parenting each under the manager's transform. Only bullets are tracked, in a static list, so
 * that game over can notify them and quitting, leaving a stage or the game-over dialog finishing
 * destroys them all. The static transform and list are set by the singleton's Awake, which must
 * run before bullets are created or removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : TSingleton<PoolManager> 
{
	public GameObject[] bonusPrefabs;
	public int maxBonuses = 20;
	public int maxBullets = 50;
	public int maxHostileObject = 20;
	
	public Bullet[] bulletPrefabs;
	public GameObject[] hostileObjectPrefabs;
	
	public GameObject WavesDir;
	
	private static Dictionary<Bullet, Bullet[]> bulletsDict;
	private static List<Bullet> activeBulletsList;
	
	private static Dictionary<GameObject, GameObject[]> bonusesDict;
	private static List<GameObject> activeBonusesList;
	
	public class DelayedRemove
	{
		public ePoolObjectType type;
		public GameObject gameObject;
		public float delay;
	}
	
	private static List<DelayedRemove> delayedObjects;
	
	public enum ePoolObjectType
	{
		Enemy,
		Bullet,
		Bonus
	}
	
	static Transform m_CoTransform;
	
	protected override void Awake()
	{
		base.Awake();
		
		// Only the instance that is the singleton wires the statics and events; another copy
		// leaves them alone.
		if ( this == singleton )
		{
			m_CoTransform = transform;
			
			Stage.EventQuitGame += EvQuitGame;
			DialogQuitStage.EventQuitStage += EQuitStage;
			DialogGameOver.EventEndShowing += EvDialogGameOverEndShowing;
			Stage.EventGameOver += EvGameOver;
			
			activeBulletsList = new List<Bullet>();
		}
	}
	
	protected override void OnDestroy()
	{
		if ( this == singleton )
		{
			Stage.EventQuitGame -= EvQuitGame;
			DialogQuitStage.EventQuitStage -= EQuitStage;
			DialogGameOver.EventEndShowing -= EvDialogGameOverEndShowing;
			Stage.EventGameOver -= EvGameOver;
			
			// After this the static list is null until another singleton wakes.
			activeBulletsList.Clear();
			activeBulletsList = null;
		}
		
		base.OnDestroy();
	}
	
	public static GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation, ePoolObjectType type)
	{
		GameObject go = Instantiate(prefab, position, rotation) as GameObject;
		go.transform.parent = m_CoTransform;
		
		return go;
	}
	
	public static Enemy Create(Enemy prefab, Vector3 position, Quaternion rotation)
	{
		Enemy go = Instantiate(prefab, position, rotation) as Enemy;
		go.transform.parent = m_CoTransform;
		return go;
	}
	
	public static Bullet Create(Bullet prefab, Vector3 position, Quaternion rotation)
	{
		Bullet go = Instantiate(prefab, position, rotation) as Bullet;
		go.transform.parent = m_CoTransform;
		// Tracked so the bulk cleanup and game-over handlers can reach it.
		activeBulletsList.Add(go);
		
		return go;
	}

	public static void Remove(Bullet bullet, float delay)
	{
		// Untracked at once even when Destroy is delayed, so a bulk cleanup during the delay skips
		// it.
		activeBulletsList.Remove(bullet);

		if (bullet) Destroy(bullet.gameObject, delay);
	}
	public static void Remove(Bullet bullet)
	{
		activeBulletsList.Remove(bullet);

		if (bullet) Destroy(bullet.gameObject);
	}
	
	public static void Remove(Enemy enemy)
	{
		Destroy(enemy.gameObject);
	}

	public static void Remove(GameObject go, ePoolObjectType type)
	{
		Destroy(go);
	}

	void DestroyAllBullets()
	{
		int nIterations = 5000;
		// The loop advances only if DestroyBullet(false) takes element 0 out of the list; the 5000
		// cap ends it otherwise.
		while (activeBulletsList.Count > 0 && -- nIterations > 0)
		{
			if (activeBulletsList[0] != null)
			{
				activeBulletsList[0].DestroyBullet(false);
			}
			else
			{
				// hm, should not be possible
				activeBulletsList.RemoveAt(0);
			}
		}
	}
	
	void EvGameOver()
	{
		foreach (Bullet bullet in activeBulletsList)
		{
			if (bullet)
			{
				bullet.GameOver();
			}
		}
	}
	
	void EvQuitGame()
	{
		DestroyAllBullets();
		// Quitting also deactivates the manager, unlike the other cleanup handlers.
		gameObject.SetActive(false);
	}
	
	void EQuitStage()
	{
		DestroyAllBullets();
	}
	
	void EvDialogGameOverEndShowing()
	{
		DestroyAllBullets();
	}
}
