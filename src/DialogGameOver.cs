/*
 * Listens for the game panel's next-button event, turns on a fade background and asks the
 * DialogManager to show this dialog by its GameObject name. When showing ends, it either raises
 * its static EventEndShowing, snaps itself hidden and hides the game panel dialog, or, if the
 * saved intro flag read in Awake was false, forces a garbage collection and loads the MainMenu
 * scene.
 */
using UnityEngine;
using System;

///////////////////////////////////////////////////////////////////////////////
public class DialogGameOver : TDialog 
{
    [Header("DialogGameOver")]
    public GameObject _FadeOutBgr;

    public static event Action EventEndShowing;

    bool m_bIsIntroPlayed = true;
    ///////////////////////////////////////////////////////////////////////////
    public override void Awake()
    {
        base.Awake();

        // The saved flag is read once here; later changes during this object's life are not seen
        // by EvEndShowing.
        m_bIsIntroPlayed = SaveGame.IsIntroPlayed;

        DialogGamePanel.EventBtnNextPressed += EvBtnNextPressed;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // Without this, the static event would keep calling the handler on a destroyed object.
        DialogGamePanel.EventBtnNextPressed -= EvBtnNextPressed;
    }

    //event methods
    ///////////////////////////////////////////////////////////////////////////
    void EvGameOver() 
    {
        _FadeOutBgr.SetActive( true );
        TSingleton<DialogManager>.singleton.ShowDialog( name );
    }

    ///////////////////////////////////////////////////////////////////////////
    void EvGameWon() 
    {
        _FadeOutBgr.SetActive( true );
        TSingleton<DialogManager>.singleton.ShowDialog( name );
    }

    void EvBtnNextPressed() 
    {
        _FadeOutBgr.SetActive( true );
        TSingleton<DialogManager>.singleton.ShowDialog( name );
    }

    ///////////////////////////////////////////////////////////////////////////
    public override void EvEndShowing() 
    {
        base.EvEndShowing();

        if (m_bIsIntroPlayed)
        {

            if ( EventEndShowing != null )
            {
                EventEndShowing();
            }

            _DialogInOut.SetVisible ( false );
            TSingleton<DialogManager>.singleton.HideDialog( "DialogGamePanel" );
        }
        else
        {
            GC.Collect();
            Application.LoadLevel("MainMenu");
        }
    }

    ///////////////////////////////////////////////////////////////////////////
    public override void EvEndHiding() 
    {
        base.EvEndHiding();
    }
}
