/*
 * Drifts a pickup away from its spawn point, slows it to rest, and removes it once it falls behind
 * the player. On touching the player it plays its sound, raises EventCollected and returns to the
 * pool. Creation is announced in Start and again at each game start, and EventDestroyed is raised
 * before every pool removal. Subclasses override Init or EvCollected to change spawning or pickup
 * behaviour.
 */
using UnityEngine;
using System;



public class Bonus : MonoBehaviour
{
  public eBonusType   Type;
  public bool         invincibility;
  public GameObject   _PrefabFxOnCollected;
  public GameObject   _PrefabSfxOnCollected;

  public float   Spread = 1f;		//set to 0 to ignore
  public float   WygaszaniePredkosci = 1f;	//set to 0 to ignore

  public float   _Mass          = 1.0f;

  Vector3        m_vVelocity;

  public bool       IsVisible          { get { return m_GOBonus.activeSelf; } }

  public Vector3    Position
  {
    get
    {
      return  m_COTransform.position;
    }
    set
    {
      m_COTransform.position  = value;
    }
  }

  public static event Action<Bonus>       EventCollected;
  public static event Action<Bonus>       EventDestroyed;
  public static event Action<Bonus>       EventCreated;

  Transform      m_COTransform;
  GameObject     m_GOBonus;

  protected virtual void Start()
  {
    if ( this.animation != null )
    {
      this.animation.Sample();
    }
    m_COTransform = transform;
    m_GOBonus = gameObject;	
    if( EventCreated != null )
      EventCreated.Invoke( this );
    Init();

    Stage.EventStartGame += EvStartGame;
  }

  void EnableCollider()
  {
  }

  protected virtual void OnDestroy ()
  {
    Stage.EventStartGame   -= EvStartGame;
  }

  public virtual void Init()
  {
    // The direction is horizontal because y is zeroed after scaling, so the speed is at most
    // Spread, and a Spread of 0 means no drift.
    m_vVelocity       = UnityEngine.Random.onUnitSphere * Spread;
    m_vVelocity.y     = 0f;

    // clamp velocity to stay in view
    if ( GameCamera.singleton != null )
    {
      m_vVelocity       = GameCamera.singleton.FixPopupVelocity( m_COTransform.position, m_vVelocity, 0.1f );
    }

    UnityEngine.Animation[] anims = GetComponentsInChildren<UnityEngine.Animation>();

    // Each child animation starts at a random phase, so pickups do not animate in step.
    for ( int i = 0; i != anims.Length; ++i )
      anims[i][anims[i].clip.name].normalizedTime = UnityEngine.Random.value;

  }


  void Update () 
  {
    // Moves only while the speed exceeds 0.1. Each frame removes WygaszaniePredkosci * deltaTime
    // of the velocity, e.g. about 1/60 per frame at rate 1 and 60 fps; a rate of 0 keeps it
    // constant.
    if( m_vVelocity.sqrMagnitude > 0.01f )
    {
      m_COTransform.position  += m_vVelocity * Time.deltaTime;

      // wygaszanie
      m_vVelocity = Vector3.Lerp( m_vVelocity, Vector3.zero, WygaszaniePredkosci * Time.deltaTime );
    }

    // uciekł?
    if( GameCamera.singleton != null && GameCamera.singleton.IsBehindPlayer( m_COTransform.position, 4.0f ) )
    {
      DestroyBonus();
    }
    // On bonus stages, the pickup copies the camera's rotation.
    if ( Stage.singleton._BonusStage )
    {
      m_COTransform.rotation  = GameCamera.singleton.Rotation;
    }
  }

  void OnTriggerEnter( Collider other )
  {
    // is it player?
    Player player         = null;
    // Only the Player.singleton object counts as a collector.
    if ( other.gameObject == Player.singleton.gameObject )
    {
      player              = Player.singleton;
    }

    if( player != null )
    {
      EvCollected( player );
    }
  }

  protected virtual void EvCollected( Player player )
  {
    if ( _PrefabSfxOnCollected )
    {
      TSingleton<SfxManager>.singleton.Play( _PrefabSfxOnCollected );
    }

    FireEventonCollectedEvent();

    DestroyBonus();
  }

  void EvStartGame()
  {
    if( EventCreated != null )
      EventCreated.Invoke( this );
  }

  /// <summary>
  /// Listeners hear EventDestroyed before the object goes back to the pool.
  /// </summary>
  protected void DestroyBonus()
  {
    if( EventDestroyed != null )
      EventDestroyed.Invoke( this );

    PoolManager.Remove( gameObject, PoolManager.ePoolObjectType.Bonus );
  }
  
  public virtual bool isPrimaryWeapon()
  {
    if ( Type == eBonusType.WeaponDoubleShoot || Type == eBonusType.WeaponTripleShoot )
      return true;
    else
      return false;
  }
  protected void    FireEventonCollectedEvent()
  {
    if( EventCollected != null )
      EventCollected.Invoke( this );
  }
}
