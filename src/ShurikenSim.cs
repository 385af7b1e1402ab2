/*
 * Shows a debug overlay for a ParticleSystem. Space toggles a row of Play/Pause, single-step and
 * Stop buttons. Each instance takes its own row from a static counter that Awake increments. A
 * non-zero _AutoPauseTime pauses the system once, the first time its time reaches that value.
 */
using UnityEngine;

public class ShurikenSim : MonoBehaviour
{
	/// <summary>
	/// Being static, it counts instances across the scene and is not reset here. The third instance
	/// gets row 2, at y = 32 + 2 × 32 = 96.
	/// </summary>
	public static int SimCounter = 0;
	public float _DurationOverride = 0.0f;
	public float _AutoPauseTime = 0.0f;

	ParticleSystem m_ParticleSystem;
	int m_nSimCounter;
	bool m_ShowControls;
	bool m_PauseNextFrame;
	int m_PauseRequestFrame;
	bool m_InitialPause;

	void Awake()
	{
		m_ParticleSystem = GetComponent<ParticleSystem>();
		m_nSimCounter = SimCounter;
		++SimCounter;
		m_InitialPause = true;
	}

	void Update()
	{
		if( Input.GetKeyDown( KeyCode.Space ) )
		{
			m_ShowControls = !m_ShowControls;
		}

		if( m_InitialPause && _AutoPauseTime != 0.0f && m_ParticleSystem.time >= _AutoPauseTime )
		{
			m_ParticleSystem.Pause();
			m_InitialPause = false;
		}
	}
	
	void OnGUI()
	{
		if( m_ShowControls )
		{
			// Single step: ">>" plays and records the frame. The pause comes in a later OnGUI call
			// once the frame count has moved on, which lets the system run for one frame.
			if( m_PauseNextFrame && Time.frameCount > m_PauseRequestFrame )
			{
				m_ParticleSystem.Pause();
				m_PauseNextFrame = false;
			}

			GUILayout.BeginArea( new Rect( 32, 32 + m_nSimCounter * 32, Screen.width - 64, 64 ) );
			GUILayout.BeginHorizontal();
			GUILayout.Label( gameObject.name + "\ntime: " + m_ParticleSystem.time.ToString( "0.00" ), GUILayout.Width( 128 ) );

			if( m_ParticleSystem.isPlaying )
			{
				if( GUILayout.Button( "Pause", GUILayout.Height( 32 ), GUILayout.Width( 96 ) ) )
				{
					m_ParticleSystem.Pause();
				}
			}
			else
			{
				if( GUILayout.Button( "Play", GUILayout.Height( 32 ), GUILayout.Width( 96 ) ) )
				{
					m_ParticleSystem.Play();
				}
			}

			if( GUILayout.Button( ">>", GUILayout.Height( 32 ), GUILayout.Width( 48 ) ) )
			{
				m_PauseNextFrame = true;
				m_PauseRequestFrame = Time.frameCount;
				m_ParticleSystem.Play();
			}

			if( GUILayout.Button( "Stop", GUILayout.Height( 32 ), GUILayout.Width( 96 ) ) )
			{
				m_ParticleSystem.Stop();
				m_ParticleSystem.Clear();
				// Rewinds to zero after clearing, so the next Play starts from the beginning.
				m_ParticleSystem.time = 0;
			}

			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
	}
}
