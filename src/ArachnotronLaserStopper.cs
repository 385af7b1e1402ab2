/*
 * Restarts the laser sequence each time Loop is called, until the stage reports game over.
 */
using UnityEngine;

public class ArachnotronLaserStopper : MonoBehaviour 
{
    public IDT_FxSequencer  _LaserSequence;
    private bool            m_GameOver;

	// Use this for initialization
	void Start () 
	{
		Stage.EventGameOver += EvGameOver;
	}
	
	void OnDestroy()
	{
		// Unsubscribing stops the static event from calling into a destroyed object.
		Stage.EventGameOver -= EvGameOver;
	}
    
    void Loop()
    {
        if (!m_GameOver)
            _LaserSequence.ResetSequence();
    }
	
	void EvGameOver()
	{
		m_GameOver = true;
	}
}
