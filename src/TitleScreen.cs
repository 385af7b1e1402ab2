/*
 * Runs the title screen: shortly after start it either waits for a platform login that is still in
 * progress or starts loading at once. Login success, login failure or a tap after the hint time
 * all lead to LoadMainMenu, which hides the splash and opens the loading screen once that hide
 * ends. Whether the intro was already played, read in Awake, decides between going to stage
 * selection and showing the loading screen for the intro.
 */
using UnityEngine;
using System.Collections;

public class TitleScreen : MonoBehaviour 
{
	private bool m_bIntro = true;

	public DialogFadeInOut		_FadeSplash;
	public DialogFadeInOut		_TapToStart;
	private float timePassed = 0.0f;
	
	public float _TimeToShowHint = 25;	
	public float _TimeToShowLoading = 5;
	private bool loadingShown = false;
	private	bool ttsShown = false;
	private bool loadingStarted = false;
	public DialogScaleInOut _LoadingIcon;
	
	void Awake()
	{
		// ShowStageSelector is stored as 0 while the intro is still unplayed and as 1 after it.
		m_bIntro = !SaveGame.IsIntroPlayed;
		PlayerPrefsWrapper.SetInt("ShowStageSelector", m_bIntro?0:1);
	}
	void Start() 
	{	
		TSingleton<FadeScreen>.singleton.SetVisble( false );
		timePassed = 0;
		loadingStarted = false;
		StartCoroutine( CheckLoginToGC () );
	}
	
	public void Update()
	{
		// timePassed stops growing on the first frame it reaches _TimeToShowHint, so the
		// loading-icon check below only fires if _TimeToShowLoading is lower than that; with the
		// defaults the icon shows at 5 s and is hidden again at 25 s.
		if (timePassed < _TimeToShowHint)
		{
			timePassed += Time.deltaTime;
		}
		else
		{
			if (!ttsShown)
			{	
				ttsShown = true;
				_LoadingIcon.Visible = false;
				_TapToStart.Visible = true;
			}
			
			// loadingStarted blocks the tap once LoadMainMenu is running, so the menu load is not
			// started twice.
			if ( !loadingStarted && Input.GetMouseButtonUp(0) ) {
				EvLogInFailed("Tapped through");
			}			
		}
		if (timePassed > _TimeToShowLoading && !loadingShown)
		{
			loadingShown = true;
			_LoadingIcon.Visible = true;
		}
	}
	
	private IEnumerator CheckLoginToGC() 
	{
        yield return new WaitForSeconds(0.1f);  
        if( TSingleton<IDGameCenterWrapper>.IsSingletonCreated && TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggingIn) 
        {
            IDGameCenterWrapper.EventPlatformLogInFailed += EvLogInFailed;
            IDGameCenterWrapper.EventPlatformLogInSuccess += EvLogInSuccess;
        }
        else
        {
            StartCoroutine( LoadMainMenu () );
        }
	}
	
	private void EvLogInFailed( string strError )
	{
		// Both handlers are removed first, so a later login event cannot start a second load; on
		// the tap path they may not be attached, and removing them then has no effect.
		IDGameCenterWrapper.EventPlatformLogInFailed -= EvLogInFailed;
		IDGameCenterWrapper.EventPlatformLogInSuccess -= EvLogInSuccess;

		_TapToStart.Visible = false;
		_LoadingIcon.Visible = false;
		StartCoroutine( LoadMainMenu() );
	}
	
	private void EvLogInSuccess()
	{
		IDGameCenterWrapper.EventPlatformLogInFailed -= EvLogInFailed;
		IDGameCenterWrapper.EventPlatformLogInSuccess -= EvLogInSuccess;

		_TapToStart.Visible = false;
		_LoadingIcon.Visible = false;
		StartCoroutine( LoadMainMenu() );
	}

	private IEnumerator LoadMainMenu()
	{	
		loadingStarted = true;
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		_FadeSplash._EvEndHiding += EvEndFadingSplash;
		_FadeSplash.Visible = false;
        if( m_bIntro )
        {
            GameSettings.SelectedShip = 3;
            GameSettings.SelectedStage = 0;
        }
        else
        {
            TSingleton<FadeScreen>.singleton.Visible = true;
        }
	}

	private void EvEndFadingSplash()
	{
		_FadeSplash._EvEndHiding -= EvEndFadingSplash;
		StartCoroutine( ShowLoadingScreen() );
	}
	private IEnumerator ShowLoadingScreen()
	{	
		if (ScreenManager.FixedResolution)
		{
			ScreenManager.SetLowResolution(true);
		}
        
		yield return new WaitForEndOfFrame();

        if( !m_bIntro )
        {
		    TSingleton<LevelLoadingScreen>.singleton.LoadSelectStage();        
        }
        else
        {            
            TSingleton<LevelLoadingScreen>.singleton.Visible = true; 
        }
	}
}
