/*
 * Subscribes to the onSpawn event of a Wave on the same object. For each spawned object that has a
 * Boss, it copies Speed, MocSkrecania and Skrecaj onto the Boss and appends
 * DodatkoweTrajektorieRuchu to its TrajektorieRuchu array.
 */
using UnityEngine;

public class SpawnModyfikatorBoss : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{

		Wave wave = gameObject.GetComponent<Wave>();
		

		if(null != wave)
		{
			wave.onSpawn += onSpawn;
		}
	
	}
	
	void onSpawn(GameObject go)
	{
		Boss enemy = go.GetComponent<Boss>();
		
		if(null != enemy)
		{
			enemy.Speed = Speed;
			enemy.MocSkrecania = MocSkrecania;
			enemy.Skrecaj = Skrecaj;
			
			TextAsset[] stare = enemy.TrajektorieRuchu;
			// Builds a new array with the Boss's existing entries first, then the extra ones; for
			// example, 2 existing and 3 extra give 5.
			enemy.TrajektorieRuchu = new TextAsset[stare.Length + DodatkoweTrajektorieRuchu.Length];
			
			int ii = 0;
			
			for(int xx=0;xx!=stare.Length;xx++)
			{
				enemy.TrajektorieRuchu[ii++] = stare[xx];
			}
			
			for(int xx=0;xx!=DodatkoweTrajektorieRuchu.Length;xx++)
			{
				enemy.TrajektorieRuchu[ii++] = DodatkoweTrajektorieRuchu[xx];
			}	
		}
	}
	
	public TextAsset[] DodatkoweTrajektorieRuchu;
	
	public bool Skrecaj;
	
	public float Speed = 1f;
	public float MocSkrecania = 1f;
}
