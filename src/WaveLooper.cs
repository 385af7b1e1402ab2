/*
 * Loops an endless stage. At start it records the active child waves and turns each active child
 * human, box, cannon and star generator into a disabled template copy, leaving the originals to be
 * destroyed later. Every two seconds, waves that fall behind the camera pivot move forward by the
 * stage length, and tracked objects left behind are destroyed. On each lap it raises difficulty,
 * score, star and scroll values, then spawns an active copy of every template one stage length
 * further ahead. A dialog opened after the game starts stops the whole loop.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class WaveLooper : MonoBehaviour
{

	public MapLooper _Map;
	public Transform _CameraPivot;

	float level_length;
	
	public GameObject[] humans;
	public GameObject[] boxy;
	public GameObject[] towers;
	public GameObject[] star_generators;
	public bool _BezStrzelania;
	public int _PunktowNaSekunde;
	float points_timer;

	public float _DurabilityMultiplierNormalInc = 1f;
	public float _BulletsSpeedMultipierInc = 0.5f;
	public float _ScrollInc = 0.1f;
	public float _DamageMultiplierInc = 1f;
	public float _AggressivityScaleInc = 0.1f;
	public float _ScoreMultiplierInc = 1f;
	public float _StarsMultiplierInc = 1f;

	List<Transform> waves=new List<Transform>();
	/// <summary>
	/// These are scene objects waiting to be destroyed once they fall behind the camera: the
	/// originals that templates replaced, plus each copy spawned on a lap.
	/// </summary>
	List<GameObject> garbage=new List<GameObject>();

	
	public static event Action<float> FireRateChangedEvent;
	/// <summary>
	/// This field is static, so Start resets it; it rises by _AggressivityScaleInc per lap and is
	/// clamped to 0..1.
	/// </summary>
	public static float _FireRateLerp = 0f;

	void Start(){

		_FireRateLerp = 0f;

		// The distance every wave and template is moved forward per lap.
		level_length = _Map.GetEndlessStageLength();


		Wave[]wavs=GetComponentsInChildren<Wave>(false);
		for(int i=0;i!=wavs.Length;++i)
			waves.Add(wavs[i].transform);





		List<GameObject>tmp_list_of_gm=new List<GameObject>();

		Human[]hmans=GetComponentsInChildren<Human>(false);
		for (int i = 0; i != hmans.Length; ++i) {
			// The template copy is kept inactive and is only moved and cloned on laps; the
			// original stays in play until it falls behind the camera.
			GameObject new_one=(GameObject)Instantiate (hmans [i].gameObject);
			new_one.name = hmans [i].gameObject.name + "_source";
			new_one.SetActive (false);
			tmp_list_of_gm.Add (new_one);
			garbage.Add(hmans [i].gameObject);
		}
		humans = tmp_list_of_gm.ToArray ();
		tmp_list_of_gm.Clear ();

		EnemyBox[]boxes=GetComponentsInChildren<EnemyBox>(false);
		for (int i = 0; i != boxes.Length; ++i) {
			GameObject new_one=(GameObject)Instantiate (boxes [i].gameObject);
			new_one.name = boxes [i].gameObject.name + "_source";
			new_one.SetActive (false);
			tmp_list_of_gm.Add (new_one);
			garbage.Add(boxes [i].gameObject);
		}
		boxy = tmp_list_of_gm.ToArray ();
		tmp_list_of_gm.Clear ();

		EnemyCannon[]cannons=GetComponentsInChildren<EnemyCannon>(false);
		for (int i = 0; i != cannons.Length; ++i) {
			GameObject new_one=(GameObject)Instantiate (cannons [i].gameObject);
			new_one.name = cannons [i].gameObject.name + "_source";
			new_one.SetActive (false);
			tmp_list_of_gm.Add (new_one);
			garbage.Add(cannons [i].gameObject);
		}
		towers = tmp_list_of_gm.ToArray ();
		tmp_list_of_gm.Clear ();

		StarsGenerator[]star_gens=GetComponentsInChildren<StarsGenerator>(false);
		for (int i = 0; i != star_gens.Length; ++i) {
			GameObject new_one=(GameObject)Instantiate (star_gens [i].gameObject);
			new_one.name = star_gens [i].gameObject.name + "_source";
			new_one.SetActive (false);
			tmp_list_of_gm.Add (new_one);
			garbage.Add(star_gens [i].gameObject);
		}
		star_generators = tmp_list_of_gm.ToArray ();


		// OnDisable removes this handler, so a disabled looper stops spawning.
		Stage.EventEndlessLap += OnLap;

		// CheckWaves first runs after 1 second and then every 2 seconds.
		InvokeRepeating("CheckWaves",1f,2f);
	
		Player.singleton._BezStrzelania=_BezStrzelania;	

		Stage.EventStartGame += EvStartGame;
	}

	// The dialogs shown after the stage stop the loop; the selector shown before the stage does not.
	void EvStartGame(){
		DialogMobileStageFriendsToBeat.EventDialogActivated += EvDialogActivated;
		DialogSelectStage.EventDialogActivated += EvDialogActivated;
	}

	void OnDestroy(){
		Stage.EventStartGame -= EvStartGame;
		DialogMobileStageFriendsToBeat.EventDialogActivated -= EvDialogActivated;
		DialogSelectStage.EventDialogActivated -= EvDialogActivated;
	}

	void OnDisable(){
		Stage.EventEndlessLap -= OnLap;
	}

	void Update(){
		// When _BezStrzelania is set, _PunktowNaSekunde is passed to UpdateTimePoints once per
		// full second until game over. The timer resets to zero, so the fraction past one second
		// is dropped.
		if (_BezStrzelania && !Stage.singleton.isGameOver()) {
			points_timer += Time.deltaTime;
			if (points_timer >= 1f) {
				Stage.singleton.UpdateTimePoints(_PunktowNaSekunde);
				points_timer = 0f;
			}

		}
	}


	void CheckWaves(){

	
		for(int i=0;i!=waves.Count;++i){
			// A wave more than 20 units behind the pivot jumps forward and is reset. With the wave
			// at z 80, the pivot at 101 and a length of 500, the wave moves to 580.
			float lengath=waves[i].position.z-_CameraPivot.position.z;
			if(lengath<-20f){
				waves[i].Translate(0f,0f,level_length);
				Wave wv=waves[i].GetComponent<Wave>();
				if(wv!=null){
					wv.Reset();
				}
			}
		}

		// Objects destroyed elsewhere compare equal to null under Unity's equality and are dropped
		// first, so the distance loop never reads a destroyed transform.
		for (int i=garbage.Count-1;i>=0;--i) {
			if(garbage[i]==null)
				garbage.RemoveAt(i);
		}
		
		for(int i=garbage.Count-1;i>=0;--i){
			float lengath=garbage[i].transform.position.z-_CameraPivot.position.z;
			if(lengath<-20f){
				Destroy(garbage[i]);
				garbage.RemoveAt(i);
			}
		}

	}

	/// <summary>
	/// Every increase is additive and builds up over the run; after n laps the damage multiplier is
	/// n times _DamageMultiplierInc above its starting value.
	/// </summary>
	void OnLap(){
		print("OnLap");
		//przybierz na sile by wyzwać graczom wyzwania!

		Stage.singleton._DurabilityMultiplierNormal += _DurabilityMultiplierNormalInc;
		Stage.singleton._BulletsSpeedMultipier += _BulletsSpeedMultipierInc;


		GameCamera.singleton.AddScrollSpeed( _ScrollInc );

		//damage global
		TSingleton<GlobalGameData>.singleton.difficultyNormal.damageMultiplier += _DamageMultiplierInc;

		//fire rate
		_FireRateLerp = Mathf.Clamp01( _FireRateLerp + _AggressivityScaleInc );

		if (FireRateChangedEvent!=null) {
			FireRateChangedEvent(_FireRateLerp);
		}

		TSingleton<GlobalGameData>.singleton.difficultyNormal.scoreMultiplier+= _ScoreMultiplierInc;
		TSingleton<GlobalGameData>.singleton.difficultyNormal.starsMultiplier+= _StarsMultiplierInc;

		//przygoot obiekty do respa
		for(int i=0;i!=humans.Length;++i){
			// The template itself advances one stage length each lap, so every lap spawns its copy
			// one length further on.
			Vector3 p=humans[i].transform.position;
			p.z+=level_length;
			humans[i].transform.position=p;
			GameObject new_one=(GameObject)Instantiate(humans[i],p,humans[i].transform.localRotation);
			new_one.SetActive(true);
			garbage.Add(new_one);
		}
		for(int i=0;i!=boxy.Length;++i){
			Vector3 p=boxy[i].transform.position;
			p.z+=level_length;
			boxy[i].transform.position=p;
			GameObject new_one=(GameObject)Instantiate(boxy[i],p,boxy[i].transform.localRotation);
			EnemyBox box=new_one.GetComponent<EnemyBox>();
			if(box!=null){
				// Each box copy gets a newly randomized bonus.
				box.RandomizeBonus();
			}
			new_one.SetActive(true);
			garbage.Add(new_one);
		}
		for(int i=0;i!=towers.Length;++i){
			Vector3 p=towers[i].transform.position;
			p.z+=level_length;
			towers[i].transform.position=p;
			GameObject new_one=(GameObject)Instantiate(towers[i],p,towers[i].transform.localRotation);
			new_one.SetActive(true);
			garbage.Add(new_one);
		}
		for(int i=0;i!=star_generators.Length;++i){
			Vector3 p=star_generators[i].transform.position;
			p.z+=level_length;
			star_generators[i].transform.position=p;
			GameObject new_one=(GameObject)Instantiate(star_generators[i],p,star_generators[i].transform.localRotation);
			new_one.SetActive(true);
			garbage.Add(new_one);
		}
	

	}

	/// <summary>
	/// Stops the repeating CheckWaves call and deactivates the object; disabling runs OnDisable,
	/// which removes the lap handler.
	/// </summary>
	void EvDialogActivated(){
		CancelInvoke ();
		this.enabled = false;
		this.gameObject.SetActive (false);
	}


}
