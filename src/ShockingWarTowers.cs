/*
 * Runs a damage zone fed by two nodes. When an object tagged Player enters the trigger, every
 * pooled bolt is aimed from a node to that object, sound and flash start, and Update damages
 * Player.singleton every frame until the object leaves. The bolts are created once in Start.
 * m_TowersAreDead is set by KillForever or by too few bolts, and it makes trigger events do
 * nothing. Stage's game over, completion and quit events switch the effect off.
 */
using UnityEngine;

public class ShockingWarTowers : MonoBehaviour
{
	public Transform _Target;
	public Transform[] _LightningNodes;
	public ParticleSystem _NodeFlash;
	public GameObject _LightningPrefab;
	public int _MaxPioruns;
	public AudioSource _Sound;
	public float _PlayerDamage;
	public int _HitFxIndex = 6;
	public Collider _AdditionalCollider;

	ShockLightning[] m_Lightnings;
	bool m_TowersAreDead;

	void Start()
	{
		// At least two bolts are needed so that each of the two nodes gets one, since
		// InitLightnings splits the count in half.
		if( _MaxPioruns < 2 )
		{
			Debug.LogError( "Not enough PIORUNS. Aborting discharge" );
			m_TowersAreDead = true;
			return;
		}

		m_Lightnings = new ShockLightning[ _MaxPioruns ];

		for( int i = 0; i < m_Lightnings.Length; ++i )
		{
			m_Lightnings[i] = ( Instantiate( _LightningPrefab ) as GameObject ).GetComponent<ShockLightning>();
			m_Lightnings[i].transform.parent = transform;
		}

		// Stays disabled, so no damage is dealt, until the player enters.
		enabled = false;
		
		Stage.EventGameOver += EvGameOver;
		Stage.EventGameCompleted += EvGameCompleted;
		Stage.EventQuitGame += EvQuitGame;
	}

	void Update()
	{
		if( Player.singleton != null && _Target != null )
		{
			// Damage is multiplied by frame time, so _PlayerDamage is an amount per second.
			Player.singleton.TakeDamage( _PlayerDamage * Time.deltaTime, Player.singleton.Position, 0 );

			// A negative _HitFxIndex turns off the hit effect.
			if( _HitFxIndex > -1 )
			{
				FXManager.singleton.HitFX( _HitFxIndex, Player.singleton.Position );
			}
		}
	}

	void OnTriggerEnter( Collider other )
	{
		if( other.tag == "Player" && !m_TowersAreDead )
		{
			_Target = other.transform;
			if( _NodeFlash ) _NodeFlash.Play();

			InitLightnings();
			_Sound.Play();

			Camera.main.SendMessage( "CallMediumShake", SendMessageOptions.DontRequireReceiver );

			enabled = true;
		}
	}

	void OnTriggerExit( Collider other )
	{
		if( other.tag == "Player" && !m_TowersAreDead )
		{
			_Target = null;

			foreach( ShockLightning lit in m_Lightnings )
			{
				lit.Deactivate();
			}

			if( _NodeFlash ) _NodeFlash.Stop();
			_Sound.Stop();

			enabled = false;
		}
	}

	void InitLightnings()
	{
		for( int i = 0; i < m_Lightnings.Length; ++i )
		{
			// Example: 5 bolts give 5 / 2 = 2 from the first node and 3 from the second.
			if( i < m_Lightnings.Length / 2  )
			{
				m_Lightnings[i].Init( _LightningNodes[0], _Target );
			}
			else
			{
				m_Lightnings[i].Init( _LightningNodes[1], _Target );
			}
		}
	}

	public void KillForever()
	{
		foreach( ShockLightning lit in m_Lightnings )
		{
			lit.Deactivate();
		}

		if( _NodeFlash ) _NodeFlash.Stop();
		_Sound.Stop();

		m_TowersAreDead = true;
		enabled = false;
	}

	void EvGameOver()
	{
		DeactivateElectroShock();
	}

	void EvGameCompleted()
	{
		DeactivateElectroShock();
	}

	void EvQuitGame()
	{
		DeactivateElectroShock();
	}

	void DeactivateElectroShock()
	{
		// Skipped after KillForever, which has already switched everything off, and when Start
		// stopped before creating any bolts.
		if( m_TowersAreDead == false )
		{
			foreach( ShockLightning lit in m_Lightnings )
			{
				lit.Deactivate();
			}

			if( _NodeFlash ) _NodeFlash.Stop();
			_Sound.Stop();

			enabled = false;
		}
	}

	void OnDestroy()
	{
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameCompleted;
		Stage.EventQuitGame -= EvQuitGame;
	}

	void ActivateSpecialCollider()
	{
		collider.enabled = false;
		_AdditionalCollider.enabled = true;
	}
}
