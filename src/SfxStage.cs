/*
 * Scales this object's AudioSource volume by a global music or sound-effects volume and plays it.
 * Without an AudioSource, Play spawns _SfxPrefab through SfxManager at this position instead.
 * _IsJingle chooses the GameSettings volume and change event that Awake subscribes to, and
 * OnDestroy unsubscribes from that same event.
 */
using UnityEngine;

public class SfxStage : MonoBehaviour
{
	public bool _PlayOnAwake = false;
	public bool _IsJingle = false;
	public GameObject _SfxPrefab = null;

	AudioSource m_CoAudio			= null;

	/// <summary>
	/// The authored volume is kept so that each settings change rescales from it and does not
	/// compound on the last result.
	/// </summary>
	float m_fInitVolume				= 1.0f;
	float m_fVolume					= 1.0f;

	void Awake()
	{
		m_CoAudio = audio;

		if( m_CoAudio )
		{
			m_fInitVolume = m_CoAudio.volume;

			if( _IsJingle == true )
			{
				m_CoAudio.volume = m_fVolume = m_fInitVolume * GameSettings.MusicVolume;
				GameSettings.EventMusicMaxVolumeChanged += EvSfxMaxVolumeChanged;
			}
			else
			{
				m_CoAudio.volume = m_fVolume = m_fInitVolume * GameSettings.SfxVolume;
				GameSettings.EventSfxMaxVolumeChanged += EvSfxMaxVolumeChanged;
			}
		}
	}

	void Start()
	{
		if( _PlayOnAwake == true )
		{
			// Plays only if there is an enabled source, or, with no source, a prefab to spawn.
			if( ( m_CoAudio && m_CoAudio.enabled ) || _SfxPrefab )
			{
				Play();
			}
		}
	}

	void OnDestroy()
	{
		if( _IsJingle == true )
		{
			GameSettings.EventMusicMaxVolumeChanged -= EvSfxMaxVolumeChanged;
		}
		else
		{
			GameSettings.EventSfxMaxVolumeChanged -= EvSfxMaxVolumeChanged;
		}
	}

	public void Play( AudioClip clip = null, float volume = 1.0f, float pitch = 1.0f )
	{
		if( m_CoAudio )
		{
			if( clip )
			{
				m_CoAudio.clip = clip;
			}

			// Example: authored 0.8, setting 0.5 and argument 0.5 give 0.8 × 0.5 × 0.5 = 0.2.
			m_CoAudio.volume = volume * m_fVolume;
			m_CoAudio.pitch = pitch;

			if( m_CoAudio.enabled == true )
			{
				m_CoAudio.Play();
			}
		}
		else if( _SfxPrefab )
		{
			SfxManager.singleton.Play( _SfxPrefab, transform.position );
		}
	}

	public void Stop()
	{
		if( m_CoAudio )
		{
			m_CoAudio.Stop();
		}
	}

	public void SetVolume( float volume )
	{
		if( m_CoAudio )
		{
			m_CoAudio.volume = volume * m_fVolume;
		}
	}

	void EvSfxMaxVolumeChanged( float fMaxVolume )
	{
		m_CoAudio.volume = m_fVolume = m_fInitVolume * fMaxVolume;
	}

	[ContextMenu("Fix Play On Awake")]
	void FixPlayOnAwake()
	{
		// Moves the source's own play-on-awake flag into _PlayOnAwake, so playback starts from
		// Start after Awake has scaled the volume.
		_PlayOnAwake = _PlayOnAwake || audio.playOnAwake;
		audio.playOnAwake = false;
	}
}
