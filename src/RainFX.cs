/*
 * Drives a particle system's emission rate and a looping stage sound from one smoothed rate:
 * SetRate sets a target and a smoothing time and starts the audio, Update eases toward the target
 * each frame and derives the volume from it, and game start, quit and game-over events enable the
 * component or send the target to zero.
 */
using UnityEngine;

public class RainFX : MonoBehaviour
{
	private float m_fRate;
	private float m_fTargetRate;
	private float m_fRateChangeVel;
	private float m_fSmoothTime;
	public float _MaxEmissionRate = 150.0f;

	private float m_fVolume;
	private float m_fTargetVolume;
	private float m_fVolumeChangeVel;
	private float m_fVolumeSmoothTime;

	private SfxStage m_CoSfxStage;

	// Use this for initialization
	void Awake()
	{
		m_fTargetRate = m_fRate = 0;
		m_CoSfxStage = GetComponent<SfxStage>();

		enabled = false;

		Stage.EventStartGame += EvStartGame;
		Stage.EventQuitGame += EvQuitGame;
		DialogGameOver.EventEndShowing += EvEndShowingGameOver;
	}

	private void OnDestroy()
	{
		Stage.EventStartGame -= EvStartGame;
		Stage.EventQuitGame -= EvQuitGame;
		DialogGameOver.EventEndShowing -= EvEndShowingGameOver;
	}
	
	// Update is called once per frame
	void Update()
	{
		m_fRate = Mathf.SmoothDamp(m_fRate, m_fTargetRate, ref m_fRateChangeVel, m_fSmoothTime);
		particleSystem.emissionRate = Mathf.RoundToInt(m_fRate);

		// Volume follows the rate and drops as the music gets louder, e.g. rate 75 of a 150
		// maximum with music at 0.4 gives 0.5 × 0.6 = 0.3.
		float fVol = Mathf.Clamp01(m_fRate / _MaxEmissionRate) * (1.0f - MusicManager.singleton.Volume);
		m_CoSfxStage.SetVolume(fVol);
	}

	void SetRate(float[] param)
	{
		if(param.Length >= 2)
		{
			m_fTargetRate = param[0];
			m_fSmoothTime = param[1];

			if (!audio.isPlaying)
			{
				float fVol = Mathf.Clamp01(m_fRate / _MaxEmissionRate);
				m_CoSfxStage.SetVolume(fVol);

				audio.Play();
			}
		}
	}

	void EvStartGame()
	{
		enabled = true;
	}

	void EvQuitGame()
	{
		m_fTargetRate = 0;
	}

	void EvEndShowingGameOver()
	{
		m_fTargetRate = 0;
	}

}
