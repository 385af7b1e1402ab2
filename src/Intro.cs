/*
 * Flags the stage as the intro while this object exists and relays intro milestones as static
 * events. When the intro stage reports game over, it plays the fade-out and activates _Activate.
 */
using System;
using UnityEngine;

public class Intro : MonoBehaviour
{
    public static event Action EventIntroStarted;

    public static event Action EventIntroFlightFinished;

    public static event Action EventIntroFlyInto;

    public Animator _FadeAnimator;
    public GameObject _Activate;
    private void Awake()
    {
        // Set in Awake and cleared in OnDestroy.
        Stage._IntroStage = true;
    }

    private void Start()
    {
        StageIntro.EventIntroGameOver += new Action(this.EvGameOver);
    }

    private void OnDestroy()
    {
        StageIntro.EventIntroGameOver -= new Action(this.EvGameOver);
        Stage._IntroStage = false;
    }

    private void EvGameOver()
    {
        this._FadeAnimator.Play("Intro_fadeout");
        _Activate.SetActive(true);
    }

    private void onIntroStarted()
    {
        if (Intro.EventIntroStarted != null)
        {
            Intro.EventIntroStarted();
        }
    }

    private void onIntroFlyInto()
    {
        if (Intro.EventIntroFlyInto != null)
        {
            Intro.EventIntroFlyInto();
        }
    }

    /// <summary>
    /// Stops the Animator after notifying listeners, so the flight animation no longer drives the
    /// object.
    /// </summary>
    private void onIntroFinished()
    {
        if (Intro.EventIntroFlightFinished != null)
        {
            Intro.EventIntroFlightFinished();
        }
        Animator component = base.GetComponent<Animator>();
        component.enabled = false;
    }
}
