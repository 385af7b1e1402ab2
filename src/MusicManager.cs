using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicManager : TSingleton<MusicManager>
{
    /* Variables ********************************************************************** */
    public static MusicManager instance;

    public float _DelayToPlayBossSong = 4.0f;
    public bool _FadeInOnAwake = true;
    public AnimationCurve _FadeInOutCurve = null;
    public AudioClip[] _Songs;
    public float _TimeFadeIn = 2.0f;
    public float _TimeFadeOut = 1.0f;

    private int m_nSelectedSongIndex = 0;
    private int m_nNumBossesOnStage = 0;

    private MusicSlot[] m_tMusicSlots;
    private int m_nCurrentMusicSlot = 0;
    private Coroutine m_coBossMusic = null;

    /* Methods ************************************************************************ */
    #region SHARED
    public float Volume
    {
        get
        {
            // Only need to get the current music volume
            return m_tMusicSlots[m_nCurrentMusicSlot].Volume;
        }
        set
        {
            for (int i = 0; i < m_tMusicSlots.Length; ++i)
            {
                m_tMusicSlots[i].Volume = value;
            }
        }
    }


    protected override void Awake()
    {
        base.Awake();

        if (singleton == this)
        {
            AudioSource[] tAudioSources = GetComponentsInChildren<AudioSource>();
            m_tMusicSlots = new MusicSlot[tAudioSources.Length];

            for (int i = 0; i < m_tMusicSlots.Length; ++i)
            {
                m_tMusicSlots[i] = new MusicSlot();
                m_tMusicSlots[i].Init(tAudioSources[i], this);
            }

            Stage.EventStartGame += EvStartGame;
            Intro.EventIntroStarted += EvStartGame;
            Boss.EventBossEnteredStage += EvBossEnteredStage;
            Boss.EventBossKilled += EvBossKilled;

            // Pop-ups
            DialogQuitStage.EventBtnMainMenuPressed += EvQuitStage;
            DialogQuitStage.EventBtnRestartPressed += EvQuitStage;
            DialogSelectStage.EventStageSelected += EvQuitStage;
            DialogStartMenu.EventStartIntro += EvQuitStage;

            // Events
            GameSettings.EventMusicMaxVolumeChanged += EvMusicMaxVolumeChanged;
            TimeBomb.EventMusicFadeOut += EvTimeBombMusicFadeOut;
            Stage.EventGameOver += EvGameOver;
            Stage.EventGameCompleted += EvGameCompleted;
        }
    }


    protected override void OnDestroy()
    {
        if (singleton == this)
        {
            Stage.EventStartGame -= EvStartGame;
            Intro.EventIntroStarted -= EvStartGame;
            Boss.EventBossEnteredStage -= EvBossEnteredStage;
            Boss.EventBossKilled -= EvBossKilled;

            // PopUps
            DialogQuitStage.EventBtnMainMenuPressed -= EvQuitStage;
            DialogQuitStage.EventBtnRestartPressed -= EvQuitStage;
            DialogSelectStage.EventStageSelected -= EvQuitStage;
            DialogStartMenu.EventStartIntro -= EvQuitStage;

            // Events
            GameSettings.EventMusicMaxVolumeChanged -= EvMusicMaxVolumeChanged;
            TimeBomb.EventMusicFadeOut -= EvTimeBombMusicFadeOut;
            Stage.EventGameOver -= EvGameOver;
            Stage.EventGameCompleted -= EvGameCompleted;

            base.OnDestroy();
        }
    }


    protected override void SingletonStart()
    {
        base.SingletonStart();

        if (_FadeInOnAwake)
        {
            FadeIn(_Songs[m_nSelectedSongIndex]);
        }
    }

    /// <summary>
    /// Called when the application loses or gets focus.
    /// </summary>
    /// <param name="bFocus">If set to <c>false</c> audio is paused.</param>
    void OnApplicationFocus(bool bFocus)
    {
        // Pause or unpause the audio
        AudioListener.pause = !bFocus;
    }


    void Update()
    {
        for (int i = 0; i < m_tMusicSlots.Length; ++i)
        {
            m_tMusicSlots[i].Update();
        }
    }


    /// <summary>
    /// Fades the in.
    /// </summary>
    public void FadeIn()
    {
        m_tMusicSlots[m_nCurrentMusicSlot].FadeIn();
    }


    /// <summary>
    /// Fades the in.
    /// </summary>
    /// <param name="coAudioClip">Co audio clip.</param>
    public void FadeIn(AudioClip coAudioClip)
    {
        m_tMusicSlots[m_nCurrentMusicSlot].FadeIn(coAudioClip);
    }



    /// <summary>
    /// Fades the out.
    /// </summary>
    public void FadeOut()
    {
        m_tMusicSlots[m_nCurrentMusicSlot].FadeOut();
    }


    /// <summary>
    /// Fades the out.
    /// </summary>
    /// <param name="fTimeFadeOut">F time fade out.</param>
    public void FadeOut(float fTimeFadeOut)
    {
        m_tMusicSlots[m_nCurrentMusicSlot].FadeOut(fTimeFadeOut);
    }


    /// <summary>
    /// Fades the out and then fades in the new music
    /// </summary>
    /// <param name="nSongIdx">N song index.</param>
    public void FadeOutFadeInSong(int nSongIdx)
    {
        FadeOutFadeIn(_Songs[nSongIdx]);
    }


    /// <summary>
    /// Fades the out and then fades in the new music
    /// </summary>
    /// <param name="coAudioClip">Co audio clip.</param>
    public void FadeOutFadeIn(AudioClip coAudioClip)
    {
        // Fade out current song
        m_tMusicSlots[m_nCurrentMusicSlot].FadeOut();
        m_tMusicSlots[m_nCurrentMusicSlot].EventEndSong -= EvEndSong;

        // Slots switch
        m_nCurrentMusicSlot++;
        if (m_nCurrentMusicSlot >= m_tMusicSlots.Length)
        {
            m_nCurrentMusicSlot = 0;
        }

        m_tMusicSlots[m_nCurrentMusicSlot].FadeIn(coAudioClip);
        m_tMusicSlots[m_nCurrentMusicSlot].EventEndSong += EvEndSong;
    }


    /// <summary>
    /// Stop this instance.
    /// </summary>
    public void Stop()
    {
        m_tMusicSlots[m_nCurrentMusicSlot].Stop();
    }


    /// <summary>
    /// Enables/disables playing audio.
    /// </summary>
    /// <param name="bEnabled">If set to <c>true</c> co audio source.</param>
    public static void EnableSound(bool bEnabled)
    {
        if (bEnabled)
        {
            AudioListener.volume = 1.0f;
        }
        else
        {
            AudioListener.volume = 0.0f;
        }
    }
    #endregion


    #region OWN
    /// <summary>
    /// Turns on the boss theme
    /// </summary>
    /// <param name="delay">Delay.</param>
    public void TurnOnBossTheme(float delay)
    {
        m_nNumBossesOnStage++;
        if (m_nNumBossesOnStage == 1)
        {
            FadeOut();
            if (m_coBossMusic != null)
            {
                StopCoroutine(m_coBossMusic);
            }
            m_coBossMusic = StartCoroutine(DelayPlayBossMusic(delay));
        }
    }


    /// <summary>
    /// Tries to turn off the boss theme. If there aren't enought bosses Level theme is started
    /// </summary>
    public void BossKilled()
    {
        m_nNumBossesOnStage--;
        if (m_nNumBossesOnStage == 0)
        {
            FadeOutFadeIn(_Songs[0]);
        }
    }


    /// <summary>
    /// Evs the end song.
    /// </summary>
    /// <param name="coMusicSlot">Co music slot.</param>
    private void EvEndSong(MusicSlot coMusicSlot)
    {
        if (_Songs.Length > 1)
        {
            m_nSelectedSongIndex++;
            if (m_nSelectedSongIndex >= _Songs.Length)
            {
                m_nSelectedSongIndex = 0;
            }

            FadeOutFadeIn(_Songs[m_nSelectedSongIndex]);
        }
    }


    /// <summary>
    /// Evs the start game.
    /// </summary>
    private void EvStartGame()
    {
        FadeIn(_Songs[m_nSelectedSongIndex]);
    }


    /// <summary>
    /// Evs the boss entered stage.
    /// </summary>
    /// <param name="coBoss">Co boss.</param>
    private void EvBossEnteredStage(Boss coBoss)
    {
        if (coBoss.changesMusic)
        {
            m_nNumBossesOnStage++;
            if (m_nNumBossesOnStage == 1)
            {
                FadeOut();
                if (m_coBossMusic != null)
                {
                    StopCoroutine(m_coBossMusic);
                }
                m_coBossMusic = StartCoroutine(DelayPlayBossMusic(_DelayToPlayBossSong));
            }
        }
    }


    /// <summary>
    /// Evs the boss killed.
    /// </summary>
    /// <param name="coBoss">Co boss.</param>
    private void EvBossKilled(Boss coBoss)
    {
        if (coBoss.changesMusic)
        {
            m_nNumBossesOnStage--;
            if (m_nNumBossesOnStage == 0)
            {
                FadeOutFadeIn(_Songs[0]);
            }
        }
    }


    /// <summary>
    /// Delays the play boss music.
    /// </summary>
    /// <returns>The play boss music.</returns>
    /// <param name="fDelay">F delay.</param>
    private IEnumerator DelayPlayBossMusic(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        // Check if boss is still in game
        if (m_nNumBossesOnStage > 0)
        {
            // Fade into boss music
            m_nCurrentMusicSlot++;
            if (m_nCurrentMusicSlot >= m_tMusicSlots.Length)
            {
                m_nCurrentMusicSlot = 0;
            }

            FadeIn(_Songs[1]);
        }
    }


    /// <summary>
    /// Evs the quit stage.
    /// </summary>
    private void EvQuitStage()
    {
        FadeOut(0.5f);
        m_nNumBossesOnStage = 0;
    }


    /// <summary>
    /// Evs the btn main menu pressed.
    /// </summary>
    /// <param name="bStageCompleted">If set to <c>true</c> b stage completed.</param>
    private void EvBtnMainMenuPressed(bool bStageCompleted)
    {
        FadeOut(0.5f);
    }


    /// <summary>
    /// Evs the music max volume changed.
    /// </summary>
    /// <param name="fMaxVolume">F max volume.</param>
    private void EvMusicMaxVolumeChanged(float fMaxVolume)
    {
        Volume = fMaxVolume;
    }


    /// <summary>
    /// Evs the time bomb music fade out.
    /// </summary>
    /// <param name="fFadeOutTime">F fade out time.</param>
    private void EvTimeBombMusicFadeOut(float fFadeOutTime)
    {
        m_tMusicSlots[m_nCurrentMusicSlot].FadeOut(fFadeOutTime);
    }


    /// <summary>
    /// EvGameOver
    /// </summary>
    private void EvGameOver()
    {
        Stop();
        m_nNumBossesOnStage = 0;
    }


    /// <summary>
    /// EvGameCompleted
    /// </summary>
    private void EvGameCompleted()
    {
        Stop();
    }
    #endregion


    #region LOAD
    private IEnumerator Load(string strSampleName,
                             int nIndex)
    {
        strSampleName += ".ogg";
        WWW www = new WWW("file://" + Application.dataPath + "/TempSfx/" + strSampleName);

        yield return www;
        if (www.size > 0)
        {
            _Songs[nIndex] = www.GetAudioClip(false);

            if (nIndex == 0)
            {
                FadeIn(_Songs[nIndex]);
            }
        }
        else
        {
            FadeIn();
        }
    }
    #endregion

    /* Classes ************************************************************************ */

    public class MusicSlot
    {
        public System.Action<MusicSlot> EventEndSong = null;

        private bool m_bEnabled = false;


        private EState m_eState = EState.STOP;
        private float m_fMaxVolume = 1.0f;

        private float m_fFadeInOutTimer = 0.0f;
        private float _TimeFadeIn = 2.0f;
        private float m_fInitTimeFadeOut = 1.0f;
        private float m_fTimeFadeOut = 1.0f;
        private AnimationCurve _FadeInOutCurve;

        AudioSource m_COAudioSource = null;

        /********************************* Properties *************************************/
        public bool Loop
        {
            get
            {
                return m_COAudioSource.loop;
            }
            set
            {
                m_COAudioSource.loop = value;
            }
        }

        public float Volume
        {
            set
            {
                if (m_fMaxVolume > 0.0f)
                {
                    m_COAudioSource.volume = m_COAudioSource.volume / m_fMaxVolume * value;
                }
                else
                {
                    m_COAudioSource.volume = value;
                }
                m_fMaxVolume = value;
            }
            get
            {
                return m_fMaxVolume;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MusicSlot()
        {
        }


        public void Init(AudioSource coAudio, MusicManager coMusicManager)
        {
            m_COAudioSource = coAudio;
            _TimeFadeIn = coMusicManager._TimeFadeIn;
            m_fInitTimeFadeOut = coMusicManager._TimeFadeOut;
            m_fTimeFadeOut = m_fInitTimeFadeOut;
            _FadeInOutCurve = coMusicManager._FadeInOutCurve;

            m_fMaxVolume = GameSettings.MusicVolume;
            m_COAudioSource.volume = m_fMaxVolume;
        }


        public void Update()
        {
            if (m_bEnabled)
            {
                switch (m_eState)
                {
                    case EState.FADE_IN:
                        UpdateFadeIn();
                        break;

                    case EState.FADE_OUT:
                        UpdateFadeOut();
                        break;

                    case EState.PAUSE:
                        m_bEnabled = false;
                        break;

                    case EState.PLAY:
                        UpdatePlay();
                        break;

                    case EState.STOP:
                        m_bEnabled = false;
                        break;
                }
            }
        }


        #region STATE MACHINE
        /// <summary>
        /// Updates the fade in.
        /// </summary>
        private void UpdateFadeIn()
        {
            // Update timer
            m_fFadeInOutTimer += Time.unscaledDeltaTime;
            if (m_fFadeInOutTimer >= _TimeFadeIn)
            {
                m_fFadeInOutTimer = _TimeFadeIn;
                m_eState = EState.PLAY;
                m_bEnabled = true;
            }
            m_COAudioSource.volume = _FadeInOutCurve.Evaluate((m_fFadeInOutTimer / _TimeFadeIn)) * m_fMaxVolume;
        }


        /// <summary>
        /// Updates the fade out.
        /// </summary>
        private void UpdateFadeOut()
        {
            // Update timer
            m_fFadeInOutTimer -= Time.unscaledDeltaTime;
            if (m_fFadeInOutTimer <= 0.0f)
            {
                m_fFadeInOutTimer = 0.0f;
                m_fTimeFadeOut = m_fInitTimeFadeOut;
                m_bEnabled = false;
                Stop();
            }
            m_COAudioSource.volume = _FadeInOutCurve.Evaluate((m_fFadeInOutTimer / m_fTimeFadeOut)) * m_fMaxVolume;
        }


        private void UpdatePlay()
        {
        }
        #endregion


        /// <summary>
        /// Performs an immediate stop
        /// </summary>
        public void Stop()
        {
            m_COAudioSource.Stop();
            m_eState = EState.STOP;
        }


        /// <summary>
        /// Performs an immediate pausing
        /// </summary>
        public void Pause()
        {
            m_COAudioSource.Pause();
            m_eState = EState.PAUSE;
        }


        /// <summary>
        /// Performs an immediate resumption from pausing
        /// </summary>
        public void Resume()
        {
            if (m_eState == EState.PAUSE || m_eState == EState.STOP)
            {
                m_COAudioSource.Play();
                m_eState = EState.PLAY;
            }
        }


        /// <summary>
        /// Performs an immediate playing
        /// </summary>
        public void Play()
        {
            m_COAudioSource.volume = m_fMaxVolume;
            m_COAudioSource.Play();
            m_eState = EState.PLAY;
        }


        /// <summary>
        /// Performs an immediate playing
        /// </summary>
        public void Play(ulong delay)
        {
            m_COAudioSource.Play(delay);
            m_eState = EState.PLAY;
        }


        /// <summary>
        /// Performs a fade out transition
        /// </summary>
        public void FadeOut()
        {
            if (m_eState == EState.PLAY)
            {
                m_eState = EState.FADE_OUT;
                m_fFadeInOutTimer = m_fTimeFadeOut;
                m_bEnabled = true;
            }
            else if (m_eState == EState.FADE_IN)
            {
                m_eState = EState.FADE_OUT;
                m_fFadeInOutTimer = (m_fFadeInOutTimer / _TimeFadeIn) * m_fTimeFadeOut;
            }
        }


        /// <summary>
        /// Performs a fade out transition, on a specific time
        /// </summary>
        public void FadeOut(float fTimeFadeOut)
        {
            if (m_eState == EState.PLAY)
            {
                m_fTimeFadeOut = fTimeFadeOut;
                m_eState = EState.FADE_OUT;
                m_fFadeInOutTimer = m_fTimeFadeOut;
                m_bEnabled = true;
            }
            else if (m_eState == EState.FADE_IN)
            {
                m_fTimeFadeOut = fTimeFadeOut;
                m_eState = EState.FADE_OUT;
                m_fFadeInOutTimer = (m_fFadeInOutTimer / _TimeFadeIn) * m_fTimeFadeOut;
            }
        }


        /// <summary>
        /// Performs a fade in transition
        /// </summary>
        public void FadeIn()
        {
            if (m_eState == EState.STOP || m_eState == EState.PAUSE)
            {
                m_eState = EState.FADE_IN;
                m_fFadeInOutTimer = 0.0f;
                m_COAudioSource.volume = _FadeInOutCurve.Evaluate(0.0f) * m_fMaxVolume;
                m_COAudioSource.Play();
                m_bEnabled = true;
            }
            else if (m_eState == EState.FADE_OUT)
            {
                m_eState = EState.FADE_IN;
                m_fFadeInOutTimer = (m_fFadeInOutTimer / m_fTimeFadeOut) * _TimeFadeIn;
            }
        }


        /// <summary>
        /// Performs a fade in transition with another audio clip
        /// </summary>
        public void FadeIn(AudioClip coClip)
        {
            if (m_eState == EState.STOP || m_eState == EState.PAUSE || m_eState == EState.FADE_OUT)
            {
                Stop();
                m_COAudioSource.clip = coClip;
                FadeIn();
            }
        }


        public bool IsPlaying()
        {
            return m_COAudioSource.isPlaying;
        }

        /** Tipos */
        private enum EState
        {
            STOP = 0,
            PAUSE,
            PLAY,
            FADE_IN,
            FADE_OUT,
        }
    }
}
