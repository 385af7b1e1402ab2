/*
 * Adds a timeout: once fully shown, the dialog stays for CurrentActiveTime seconds of unscaled
 * time and then starts fading out.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////
public class DialogFadeInOutActiveTime: DialogFadeInOut
{
    [Header("Dialog Fade In/Out Active Time")]
    public float _ActiveTime = 1.0f;

    private float m_fCurrentActiveTime = 1.0f;

    /////////////////////////////////////////////////////////////////////
	protected override void UpdateActive()
	{
        m_fActiveTimer += Time.unscaledDeltaTime;
        // Hiding switches to FADE_OUT_GLOW, so this stops being called; the timer restarts
        // whenever the dialog is shown again.
        if (m_fActiveTimer >= m_fCurrentActiveTime)
        {
            Visible = false;
        }
	}

    /////////////////////////////////////////////////////////////////////
    public float CurrentActiveTime
    {
        get { return m_fCurrentActiveTime; }
        set { m_fCurrentActiveTime = value; } 
    }
}
