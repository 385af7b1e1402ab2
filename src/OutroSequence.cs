/*
 * Runs the end-of-level outro once every unit of the boss wave is destroyed. A forward-only state
 * machine steps from Start through fade-in, the cutscene and fade-out, and each step schedules the
 * next with a delayed coroutine. Fade-in hides gameplay behind the fade screen, the cutscene plays
 * until _OutroTime runs out or skip is held for _SkipTime, and fade-out restores gameplay and
 * activates the level ender. Static events announce activation, start, the cutscene becoming
 * visible and the finish.
 */
using UnityEngine;
using System.Collections;

public class OutroSequence : MonoBehaviour
{
    /// <summary>
    /// The order matters: SetState only moves to a higher value, and Update checks for
    /// FadeInFinished or later.
    /// </summary>
    public enum eOutroSequenceState
    {
        Idle,
        Start,
        FadeInStart,
        FadeInFinished,
        FadeOutStart,
        FadeOutFinished,
    }

    public Wave _BossWave;
    public GameObject _OutroCutscene;
    public GameObject _Water;
    public GameObject _BossClouds;
    public float _OutroStartDelay = 4.0f;
    public float _FadeTime = 2.0f;
    public float _OutroTime = 120.0f;
    /// <summary>
    /// Seconds that skip must be held to fill the ring.
    /// </summary>
    public float _SkipTime = 2.0f;
    public GameObject _LevelEnder;
    public Transform _SkipButton;
    public Camera _Camera;
    public ProgressRing _SkipProgressRing;

    public static event System.Action EventOutroActivated;
    public static event System.Action EventOutroStarted;
    public static event System.Action EventOutroBecameVisible;
    public static event System.Action EventOutroFinished;

    private eOutroSequenceState m_State;
    private float m_fSkipPhase;
    private bool m_bSkipPressed;

    private void Awake()
    {
        _BossWave.EventWaveAllUnitsDestroyed += EvBossDestroyed;
        // The level ender stays inactive until SequenceFadeOutFinished turns it on.
        _LevelEnder.SetActive(false);
    }

    private void OnDestroy()
    {
        _BossWave.EventWaveAllUnitsDestroyed -= EvBossDestroyed;
        // The skip handlers are removed here too, in case the object goes away mid-cutscene.
        // Removing a handler that was never added does nothing for a C# event.
        GameInput.EventSkipPressed -= EvSkipPressed;
        GameInput.EventSkipReleased -= EvSkipReleased;
    }

    private void Update()
    {
        if (m_State >= eOutroSequenceState.FadeInFinished && m_bSkipPressed)
        {
            // The phase grows by deltaTime / _SkipTime, so with _SkipTime 2 a full ring needs 2
            // seconds of holding. Releasing resets it to 0.
            m_fSkipPhase += Time.deltaTime / _SkipTime;
            _SkipProgressRing.SetProgress(m_fSkipPhase);
            if (m_fSkipPhase >= 1)
            {
                m_bSkipPressed = false;
                _SkipButton.gameObject.SetActive(false);
                                
                // FadeOutStart is above FadeInFinished, so this passes the forward-only check. The
                // FadeOutStart that was scheduled after _OutroTime is then ignored when it
                // arrives.
                SetState(eOutroSequenceState.FadeOutStart);

                CutsceneSkipHelper cutHelper = _OutroCutscene.GetComponent<CutsceneSkipHelper>();
                if (cutHelper)
                {
                    cutHelper.Skip(_FadeTime);
                }
            }
        }
    }

    private IEnumerator NextState(float fDelay, eOutroSequenceState state)
    {
        yield return new WaitForSeconds(fDelay);
        SetState(state);
    }

    private void SetState(eOutroSequenceState state)
    {
        // An inactive ship model is taken to mean the player died.
        if (!Player.singleton.ShipModel.gameObject.activeSelf) // Player died
        {
            // Skip the cutscene but keep the cameras
            if (state == eOutroSequenceState.FadeInStart || state == eOutroSequenceState.Start)
            {
                // The state jumps to the last value without running any step, so the check below
                // rejects this and every later state.
                m_State = eOutroSequenceState.FadeOutFinished; // Skip the cutscene
            }
        }

        // Because only higher states pass, a late NextState carrying a state that has already been
        // passed changes nothing.
        if (m_State < state)
        {
            m_State = state;
            StopCoroutine("NextState");

            switch (state)
            {
                case eOutroSequenceState.Start:
                    {
                        StartCoroutine(NextState(_OutroStartDelay, eOutroSequenceState.FadeInStart));
                        break;
                    }

                case eOutroSequenceState.FadeInStart:
                    {
                        SequenceFadeInStart();
                        StartCoroutine(NextState(_FadeTime, eOutroSequenceState.FadeInFinished));
                        break;
                    }

                case eOutroSequenceState.FadeInFinished:
                    {
                        SequenceFadeInFinished();
                        StartCoroutine(NextState(_OutroTime, eOutroSequenceState.FadeOutStart));
                        break;
                    }

                case eOutroSequenceState.FadeOutStart:
                    {
                        SequenceFadeOutStart();
                        StartCoroutine(NextState(_FadeTime, eOutroSequenceState.FadeOutFinished));
                        break;
                    }

                case eOutroSequenceState.FadeOutFinished:
                    {
                        SequenceFadeOutFinished();
                        break;
                    }
            }
        }
    }

    private void SequenceFadeInStart()
    {
        // The screen is kept awake for the outro and returned to the system setting in
        // SequenceFadeOutFinished.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        TSingleton<FadeScreen>.singleton.SetFadeTime(_FadeTime);
        GameInput.IsActive = false;

        // Normal game speed, with physics at 0.02 s per step, which is 50 steps a second.
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = 0.02f;

        TSingleton<MusicManager>.singleton.FadeOut(_FadeTime);
        // The fade screen covers the scene for the whole fade-in, using the fade time set above.
        TSingleton<FadeScreen>.singleton.Visible = true;
        TSingleton<DialogManager>.singleton.gameObject.SetActive(false);
        Player.singleton.EnableInvincibilty();

        if (EventOutroStarted != null)
        {
            EventOutroStarted();
        }
    }

    private void SequenceFadeInFinished()
    {
        if (TSingleton<CardsManager>.singleton)
        {
            TSingleton<CardsManager>.singleton.ShowCard(false);
        }

        // At full cover the gameplay objects are hidden, the cameras are switched and the cutscene
        // is activated. Hiding the fade screen then reveals the cutscene.
        TSingleton<GUICamera>.singleton.ShowVignette(false);
        _BossWave.gameObject.SetActive(false);
        Player.singleton.gameObject.SetActive(false);
        GameCamera.singleton.EnableCameras(false, true, true);
        TSingleton<FadeScreen>.singleton.LockInput = true;
        TSingleton<FadeScreen>.singleton.Visible = false;
        _OutroCutscene.SetActive(true);


        if (EventOutroBecameVisible != null)
        {
            EventOutroBecameVisible();
        }

        // Skip input is only listened to from here on, which matches the state check in Update.
        GameInput.EventSkipPressed += EvSkipPressed;
        GameInput.EventSkipReleased += EvSkipReleased;
    }

    private void SequenceFadeOutStart()
    {
        // The handlers are removed at fade-out, so a press can no longer show or fill the ring.
        GameInput.EventSkipPressed -= EvSkipPressed;
        GameInput.EventSkipReleased -= EvSkipReleased;

        TSingleton<FadeScreen>.singleton.Visible = true;
    }

    private void SequenceFadeOutFinished()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        if (TSingleton<CardsManager>.singleton)
        {
            TSingleton<CardsManager>.singleton.ShowCard(true);
        }
        TSingleton<GUICamera>.singleton.ShowVignette(true);
        TSingleton<DialogManager>.singleton.gameObject.SetActive(true);
        GameCamera.singleton.EnableCameras(true, true, false);
        Player.singleton.DisableInvincibilty();
        TSingleton<FadeScreen>.singleton.LockInput = false;
        TSingleton<FadeScreen>.singleton.Visible = false;
		_OutroCutscene.SetActive(false);
        GameInput.IsActive = true;
        Player.singleton.gameObject.SetActive(true);
        _BossClouds.SetActive(true);
        // Disabling stops Update, so skip progress is no longer counted.
        enabled = false;
        _LevelEnder.SetActive(true);
        
        if (EventOutroFinished != null)
        {
            EventOutroFinished();
        }
    }

    private void EvBossDestroyed()
    {
        SetState(eOutroSequenceState.Start);
        if (EventOutroActivated != null)
        {
            EventOutroActivated();
        }
    }

    private void EvSkipPressed(bool bMouseKey)
    {
        m_bSkipPressed = true;
        _SkipProgressRing.SetProgress(m_fSkipPhase);
        _SkipButton.gameObject.SetActive(true);

        Vector3 vPosition;
        if (bMouseKey)
        {
            // Mouse presses put the button under the cursor; z is the near clip distance so that
            // ScreenToWorldPoint lands on the camera's near plane.
            vPosition = Input.mousePosition + Vector3.forward * _Camera.nearClipPlane;
        }
        else
        {
            // Other input puts it at half the screen width and 40% of its height.
            vPosition = new Vector3(ScreenManager.Width * 0.5f, ScreenManager.Height * 0.4f, 0) + Vector3.forward * _Camera.nearClipPlane;
        }

        _SkipButton.position = _Camera.ScreenToWorldPoint(vPosition);
    }

    private void EvSkipReleased()
    {
        m_bSkipPressed = false;
        _SkipButton.gameObject.SetActive(false);
        m_fSkipPhase = 0;
    }
}
