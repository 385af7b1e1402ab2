/*
 * Drives an AudioSource's volume from the animatable _Volume multiplied by the global SFX volume,
 * rewriting it every frame. When the intro's game-over event fires, the per-frame update stops,
 * the animation and the sequencer are halted, and SfxFade takes over the volume. A change to the
 * SFX maximum volume replaces the multiplier and is applied at once.
 */
using UnityEngine;


public class IntroBossLaserFade : MonoBehaviour
{
	[HideInInspector]
	public float			_Volume;
	
	AudioSource				m_coAudio;
	float					m_fGlobalVolume;
	
	bool					m_bAnimVolume;
	
	
	AudioSource CoAudio
	{
		get
		{
			if (!m_coAudio)
			{
				m_coAudio = audio;
			}
			return m_coAudio;
		}
	}
	
	
	void Start()
	{
		StageIntro.EventIntroGameOver += EvGameOver;	
		GameSettings.EventSfxMaxVolumeChanged +=  EvSfxMaxVolumeChanged;
		
		m_fGlobalVolume = GameSettings.SfxVolume;
		m_bAnimVolume = true;
	}
	
	void OnDestroy()
	{
		StageIntro.EventIntroGameOver -= EvGameOver;
		GameSettings.EventSfxMaxVolumeChanged -= EvSfxMaxVolumeChanged;
	}

	
	void Update()
	{
		if (m_bAnimVolume)
		{
			if (CoAudio)
			{
				CoAudio.volume = _Volume*m_fGlobalVolume;
			}
		}		
	}	
	
	void EvGameOver()
	{
		// Clearing this flag keeps Update from overwriting the volume while SfxFade is changing
		// it.
		m_bAnimVolume = false;
		animation.Stop();
		GetComponent<IDT_FxSequencer>().CancelInvoke();
		GetComponent<IDT_FxSequencer>().enabled = false;
		GetComponent<SfxFade>().Fade(0.0f, 1.0f, 2.0f);
	}
	
	void EvSfxMaxVolumeChanged(float fMaxVolume)
	{	
		m_fGlobalVolume = fMaxVolume;
		CoAudio.volume = _Volume*fMaxVolume;
	}
}
