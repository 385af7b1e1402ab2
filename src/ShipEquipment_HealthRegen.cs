/*
 * Regenerates a player's shield while it is below full and sleeps once it is full. Init sets the
 * player and rate. When the shield is full, the component disables itself and listens to
 * Player.EventHealthChanged, which re-enables it when a reported value drops below 1. Ship
 * destruction, game over and game completion stop regeneration and drop that listener.
 */
using UnityEngine;

public class ShipEquipment_HealthRegen : MonoBehaviour
{
	
	Player m_COPlayer;
	
	const float k_fInitHealthRegenSpeed = 0.01f;
	float m_fHealthRegenSpeed = k_fInitHealthRegenSpeed;
	

	void Awake()
	{
		Player.EventPlayerDestroyed += EvShipDestroyed;

		Stage.EventGameOver += EvGameOver;
		Stage.EventGameCompleted += EvGameCompleted;
	}

	void OnDestroy()
	{
		Player.EventPlayerDestroyed -= EvShipDestroyed;
		
		//	wlasciwie to chyba nie potrzeba
		Player.EventHealthChanged -= EvPlayerHealthChanged;
		
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameCompleted;
	}

	void Update()
	{
		if(m_COPlayer != null)
		{
			// Each second adds m_fHealthRegenSpeed times the current maximum shield; the default
			// 0.01 refills 1% per second.
			m_COPlayer.Shield = m_COPlayer.Shield + (m_COPlayer.CurrentMaxShield * m_fHealthRegenSpeed * Time.deltaTime);
			if(m_COPlayer.Shield01() >= 1f)
			{
				enabled = false;
				
				// Removing the handler before adding it keeps a single subscription if this runs
				// more than once.
				Player.EventHealthChanged -= EvPlayerHealthChanged;
				Player.EventHealthChanged += EvPlayerHealthChanged;
			}
		}
		else
			enabled = false;
	}
	
	public void Init(Player coPlayer, float fRegenSpeed)
	{
		m_COPlayer = coPlayer;
		m_fHealthRegenSpeed = fRegenSpeed;
		
		enabled = (coPlayer.Shield01() < 1f);
		
		if(!enabled)
		{
			Player.EventHealthChanged -= EvPlayerHealthChanged;
			Player.EventHealthChanged += EvPlayerHealthChanged;
		}
	}
	
	#region Event Handlers

	void EvShipDestroyed(Player player)
	{
		enabled = false;
		
		Player.EventHealthChanged -= EvPlayerHealthChanged;
	}
	
	void EvGameOver()
	{
		enabled = false;
		Player.EventHealthChanged -= EvPlayerHealthChanged;
	}
	
	void EvGameCompleted()
	{
		enabled = false;
		Player.EventHealthChanged -= EvPlayerHealthChanged;
	}
	
	void EvPlayerHealthChanged(float fCurrentHealth, Player player)
	{
		// The handler unsubscribes itself here, so it resumes regeneration once per full-shield
		// period.
		if(fCurrentHealth < 1f)
		{
			Player.EventHealthChanged -= EvPlayerHealthChanged;
			enabled = true;
		}
	}
	
	#endregion

}
