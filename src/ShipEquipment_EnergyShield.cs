/*
 * Runs a ship's energy shield, which uses up collected charges whose count lives in SaveGame.
 * Awake subscribes to the panel button, bonus pickup and save-count events. SetUpgradeLvl must run
 * before any activation, because it computes the active time and radius and builds the mesh,
 * effect and energy-bar material used later. Holding the button keeps chaining charges, and
 * releasing it lets the current one run out. Update counts the time down, drives the bar, plays up
 * to three warnings, and then either consumes another charge or shuts the shield off.
 */
using UnityEngine;
using System;

public class ShipEquipment_EnergyShield : MonoBehaviour
{
	#region Member Classes
	
	[Serializable]
	public class EnergyShieldLevel
	{
		public EnergyMesh _ShieldPrefab;
		
		public float _ActiveTime = 1f;
		public float _SphereRadius = 0.5f;		// Collider sphere radius
	}

	#endregion


	#region Exposed variables

	public EnergyShieldLevel[] _ShieldLevels;

	[Header("Audio")]
	[Space(10f)]
	public AudioSource _AudioSource;
	public AudioClip _SfxActivated;
	public AudioClip _SfxDectivated;
	public AudioClip _SfxEmptySlots;
	public AudioClip _SfxWarning;
	public Vector2 _WarningPitch = new Vector2(1f, 2f);
	public float _WarningTime;

	[HideInInspector]
	public Player _Player;

	#endregion


	#region Member variables

	private EnergyShieldLevel m_CurrentShieldLevel;
	/// <summary>
	/// Set while the activation button is held; Update only chains a new charge while this is true.
	/// </summary>
	private bool m_bIsActive;
	private float m_fCurrentActiveTime;

	private EnergyMesh m_ShieldEnabled;
	private int m_nNumActvieSlots;
	private float m_fInitPitch = 1f;
	private ParticleSystem m_FxActive;
	private Renderer m_EnergyLeftRenderer;
	private Material m_COMaterialEnergyLeft;
	private int m_nWarningCounter;
	private float m_fWarningTimer;
	private float m_fDeltaWarningTime;
	
	#endregion

	
	#region Events
	
	public static event Action EventActivated;
	public static event Action EventDeactivated;
	public static event Action EventShieldReused;
	
	#endregion

	#region Properties

	/// <summary>
	/// This is the component's enabled flag, which stays true for the whole countdown, including
	/// after the button is released.
	/// </summary>
	public bool IsActive
	{
		get { return enabled; }
	}

	/// <summary>
	/// Reads the saved count, not m_nNumActvieSlots.
	/// </summary>
	public bool HasActiveSlots
	{
		get { return SaveGame.CollectedNumEnergyShield > 0; }
	}

	public float SphereRadius
	{
		get { return m_CurrentShieldLevel._SphereRadius; }
	}

	public float MaxActiveTimeSlot
	{
		get { return m_CurrentShieldLevel._ActiveTime; }
	}

	public float CurrentActiveTime
	{
		get { return m_fCurrentActiveTime; }
		set { m_fCurrentActiveTime = value; }
	}
		
	/// <summary>
	/// Writing through this property also stores the count in SaveGame. SetUpgradeLvl and the event
	/// handlers assign the field directly and leave SaveGame unchanged.
	/// </summary>
	int NumActiveSlots
	{
		get { return m_nNumActvieSlots; }
		set 
		{ 
			m_nNumActvieSlots = value;
			SaveGame.CollectedNumEnergyShield = m_nNumActvieSlots;
		}
	}

	
	#endregion



	void Awake()
	{
		m_CurrentShieldLevel = new EnergyShieldLevel();

		m_fInitPitch = _AudioSource.pitch;
		
		// Warnings are spread over _WarningTime in three steps. Starting the timer at one full
		// step makes the first warning play on the first frame inside the warning window.
		m_fDeltaWarningTime = _WarningTime / 3f;
		m_fWarningTimer = m_fDeltaWarningTime;
		
		// Stays disabled until a charge starts, so Update runs only while a shield is counting
		// down.
		enabled = false;
		
		DialogGamePanel.EventBtnEnergyShieldPressed += EvBtnEnergyShieldPressed;
		DialogGamePanel.EventBtnEnergyShieldUp += EvBtnEnergyShieldUp;

		BonusEnergyShield.EventEnergyShieldCollected += EvCollectedEnergyShield;
		SaveGame.EventNumEnergyShieldChanged += EvNumEnergyShieldChanged;
	}
	
	void OnDestroy()
	{
		DialogGamePanel.EventBtnEnergyShieldPressed -= EvBtnEnergyShieldPressed;
		DialogGamePanel.EventBtnEnergyShieldUp -= EvBtnEnergyShieldUp;
		
		BonusEnergyShield.EventEnergyShieldCollected -= EvCollectedEnergyShield;
		SaveGame.EventNumEnergyShieldChanged -= EvNumEnergyShieldChanged;
	}

	void Update()
	{
		// The countdown continues after release while time remains; once both conditions are false
		// the component disables itself.
		if(m_bIsActive || m_fCurrentActiveTime > 0f)
		{
			m_fCurrentActiveTime -= Time.deltaTime;

			// The bar offset runs from 0.5 when full to -0.5 when empty; half the charge left
			// gives 0.
			m_COMaterialEnergyLeft.mainTextureOffset = new Vector2(-0.5f + Mathf.Clamp01(m_fCurrentActiveTime / MaxActiveTimeSlot), 0f);
			
			if(m_fCurrentActiveTime <= _WarningTime && m_nWarningCounter < 3)
			{
				m_fWarningTimer += Time.deltaTime;
				
				if(m_fWarningTimer >= m_fDeltaWarningTime)
				{
					m_fWarningTimer -= m_fDeltaWarningTime;
					
					// Pitch rises across the three warnings: counters 0, 1 and 2 give fractions 0,
					// 0.5 and 1 between _WarningPitch.x and _WarningPitch.y.
					PlaySfx(_SfxWarning, Mathf.Lerp(_WarningPitch.x, _WarningPitch.y, m_nWarningCounter / 2f));
					
					m_nWarningCounter++;
				}
			}

			if(m_fCurrentActiveTime <= 0f)
			{
				if(HasActiveSlots && m_bIsActive)
				{
					m_nWarningCounter = 0;
					m_fWarningTimer = m_fDeltaWarningTime;
					
					// Adding rather than assigning carries this frame's overshoot below zero into
					// the new charge.
					m_fCurrentActiveTime += MaxActiveTimeSlot;
					
					NumActiveSlots--;
					
					PlaySfx(_SfxActivated, m_fInitPitch);

					if(EventShieldReused != null)
					{
						EventShieldReused();
					}
				}
				else
				{
					EvDeactivated();
				}
			}
		}
		else
			enabled = false;
	}
	
	/// <summary>
	/// Uses the same segment and fraction split as the price indexer, but without the +1 shift and
	/// clamped to UpgradeManager._MaxUpgradeEnergyShieldLvl. Active time is also scaled by the
	/// cards modifier. With _MaxUpgradeVal 5, level 7 gives segment 1 to 2 at fraction 0.4. Any
	/// previous mesh and its material copy are destroyed before the new mesh is built.
	/// </summary>
	public void SetUpgradeLvl(int nUpgradeLvl, int nCollectedNum)
	{
		int nUpgradeLvlMax = TSingleton<GlobalGameData>.singleton._MaxUpgradeVal;
		int maxIndex = _ShieldLevels.Length - 1;
		nUpgradeLvl = Mathf.Clamp(nUpgradeLvl, 0, UpgradeManager._MaxUpgradeEnergyShieldLvl);
		
		int nStartIndex = nUpgradeLvl / nUpgradeLvlMax;
		int nEndIndex = Mathf.Clamp(nStartIndex + 1, 0, maxIndex);
		
		float fT = (float)(nUpgradeLvl % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal) / (float)nUpgradeLvlMax;

		m_CurrentShieldLevel._ActiveTime = Mathf.Lerp(_ShieldLevels[nStartIndex]._ActiveTime, _ShieldLevels[nEndIndex]._ActiveTime, fT) * TSingleton<CardsManager>.singleton.EnergyShieldTimeModificator;
		m_CurrentShieldLevel._SphereRadius = Mathf.Lerp(_ShieldLevels[nStartIndex]._SphereRadius, _ShieldLevels[nEndIndex]._SphereRadius, fT);

		m_nNumActvieSlots = nCollectedNum;

		if(m_ShieldEnabled)
		{
			Destroy(m_ShieldEnabled.gameObject);
			if(m_COMaterialEnergyLeft)
				Destroy(m_COMaterialEnergyLeft);
		}

		int nSelectedShieldModelIndx = nStartIndex;
		// On an exact nonzero multiple of _MaxUpgradeVal, the model index steps back by one. Level
		// 10 with _MaxUpgradeVal 5 uses prefab entry 1 instead of 2, while level 0 keeps entry 0.
		if(nUpgradeLvl % TSingleton<GlobalGameData>.singleton._MaxUpgradeVal == 0 && nUpgradeLvl >= TSingleton<GlobalGameData>.singleton._MaxUpgradeVal)
		{
			nSelectedShieldModelIndx--;
		}
		
		GameObject shieldGo = _ShieldLevels[nSelectedShieldModelIndx]._ShieldPrefab.gameObject;
		m_ShieldEnabled = (EnergyMesh)Instantiate(_ShieldLevels[nSelectedShieldModelIndx]._ShieldPrefab);
		m_ShieldEnabled.transform.parent = transform;
		m_ShieldEnabled.transform.localPosition = shieldGo.transform.localPosition;
		m_ShieldEnabled.transform.localRotation = shieldGo.transform.localRotation;
		
		m_FxActive = m_ShieldEnabled._FxActive;
		m_EnergyLeftRenderer = m_ShieldEnabled._EnergyLeftRenderer;
		
		m_ShieldEnabled.EventEndHiding += EvShieldEndHiding;
		
		// Renderer.material gives this renderer its own material instance, which is why
		// SetUpgradeLvl destroys it along with the mesh. An offset of 0.5 shows a full bar.
		m_COMaterialEnergyLeft = m_EnergyLeftRenderer.material;
		m_COMaterialEnergyLeft.mainTextureOffset = new Vector2(0.5f, 0f);
	}

	/// <summary>
	/// There are three cases. A fresh start consumes a charge and shows the shield. Pressing again
	/// while a charge still runs only re-arms chaining. Pressing with no charges and nothing
	/// running plays the empty-slots sound.
	/// </summary>
	public void Activate()
	{
		if(!m_bIsActive && HasActiveSlots && m_fCurrentActiveTime <= 0f)
		{
			m_bIsActive = true;
			enabled = true;
			
			m_nWarningCounter = 0;
			m_fWarningTimer = m_fDeltaWarningTime;
			
			m_fCurrentActiveTime = MaxActiveTimeSlot;
			
			NumActiveSlots--;
			
			m_ShieldEnabled.Visible = true;
			m_FxActive.Play();
			
			PlaySfx(_SfxActivated, m_fInitPitch);

			if(EventActivated != null)
			{
				EventActivated();
			}
		}
		else
		if(m_fCurrentActiveTime > 0f)
		{
			m_bIsActive = true;
		}
		else
		if(!m_bIsActive && !HasActiveSlots)
		{
			PlaySfx(_SfxEmptySlots, m_fInitPitch);
		}
	}
	
	/// <summary>
	/// Starts a single charge without setting m_bIsActive. When it expires, Update therefore shuts
	/// the shield off instead of consuming another charge.
	/// </summary>
	public void ActivateOnce(bool bLuckyShield)
	{
		if(!m_bIsActive && HasActiveSlots && m_fCurrentActiveTime <= 0f)
		{
			enabled = true;
			
			m_fCurrentActiveTime = MaxActiveTimeSlot;
			
			NumActiveSlots--;
			
			m_ShieldEnabled.Visible = true;
			m_FxActive.Play();

			PlaySfx(_SfxActivated, m_fInitPitch);
		
			if(EventActivated != null)
			{
				EventActivated();
			}
		}
		else
		if(!m_bIsActive && !HasActiveSlots && m_fCurrentActiveTime <= 0f)
		{
			PlaySfx(_SfxEmptySlots, m_fInitPitch);
		}
	}

	/// <summary>
	/// Only stops chaining; the running charge continues until Update expires it.
	/// </summary>
	public void Deactivate()
	{
		m_bIsActive = false;
	}

	/// <summary>
	/// Ends the running charge immediately, hiding the mesh and playing the deactivation sound.
	/// </summary>
	public void DeactivateNow()
	{
		m_bIsActive = false;
		EvDeactivated();
	}

	void EvDeactivated()
	{
		m_nWarningCounter = 0;
		m_fWarningTimer = m_fDeltaWarningTime;
		
		m_fCurrentActiveTime = 0f;
		
		m_ShieldEnabled.Visible = false;
		m_FxActive.Stop();
		
		PlaySfx(_SfxDectivated, m_fInitPitch);

		enabled = false;
	}
	
	void EvBtnEnergyShieldPressed(int nTouchID, Player player)
	{
		if(_Player == player)
			Activate();
	}
	
	void EvBtnEnergyShieldUp(Player player)
	{
		if(_Player == player)
			Deactivate();
	}
	
	/// <summary>
	/// Listeners of EventDeactivated are told when the mesh finishes hiding, not when EvDeactivated
	/// runs.
	/// </summary>
	void EvShieldEndHiding()
	{
		if(EventDeactivated != null)
		{
			EventDeactivated();
		}
	}
	
	/// <summary>
	/// After a pickup, the cached count is resynced from SaveGame.
	/// </summary>
	void EvCollectedEnergyShield(BonusEnergyShield coEnergyShield)
	{
		m_nNumActvieSlots = SaveGame.CollectedNumEnergyShield;
	}
	
	void EvNumEnergyShieldChanged(int nEnergyShieldNum)
	{
		m_nNumActvieSlots = nEnergyShieldNum;
	}

	void PlaySfx(AudioClip clip, float fPitch)
	{
		_AudioSource.pitch = fPitch;
		_AudioSource.PlayOneShot(clip);
	}
}
