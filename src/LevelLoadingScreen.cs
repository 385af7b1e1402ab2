/*
 * Runs a scene transition in several steps. Setting Visible to true shows the loading camera and
 * background, and hiding the background then fires EvBgrEndHidingMenu, which covers the screen and
 * starts an asynchronous scene load. When the load completes, the overlay is removed, the screen
 * fades back in and EventStartNewGame is raised. Stage 0 takes its own path: no statistics dialog
 * is shown, a loading icon appears, and the camera is switched off only after the intro starts.
 */
using UnityEngine;
using System.Collections;


public class LevelLoadingScreen : TSingleton<LevelLoadingScreen> 
{
	public Camera 			_LoadingCamera;
	public GameObject _DialogStatistics;
	public GameObject _LoadingStuff;
	public DialogInOut _BgrFade;
	public LoadingIcon 		_LoadingIcon;
	public ResizeAnim		_LoadingMenuIcon;
	public string	 		_SceneToLoadOverride;
	
	bool					m_bLoadSelectStage;
	
	
	public static event System.Action	EventStartNewGame;
	public bool Visible { set { if (value) OnActivate(); } }
	
	
	protected override void Awake()
	{
		base.Awake();
		
		if (this == singleton)
		{
			// Resetting this flag makes LoadStage load the selected stage rather than SelectStage
			// until something sets the flag again.
			PlayerPrefsWrapper.SetInt("BackFromExtrasDialog", 0);
			DontDestroyOnLoad(gameObject);
		}
	}
	
	void OnActivate()
	{
		ScreenManager.SetFullResolution();
		
		_LoadingCamera.enabled = true;
		_BgrFade.SetVisible(true);
		
		_DialogStatistics.SetActive(GameSettings.SelectedStage != 0);
		if (GameSettings.SelectedStage == 0)
		{
			Intro.EventIntroStarted += EvIntroStarted;
			
			_LoadingIcon.Show(true);
			if (_LoadingMenuIcon != null)
				_LoadingMenuIcon.gameObject.SetActive(false);
		}
		
		// Removing each handler before adding it keeps a single subscription when the screen is
		// activated more than once.
		_BgrFade._EvEndShowing -= EvDialogItemsEndHiding;
		_BgrFade._EvEndHiding -= EvBgrEndHidingMenu;
		_BgrFade._EvEndShowing += EvDialogItemsEndHiding;
		_BgrFade._EvEndHiding += EvBgrEndHidingMenu;
		// Hiding the background is what drives the load, because its end-of-hiding event calls
		// EvBgrEndHidingMenu.
		_BgrFade.Visible = false;
	}
	
	private void	Deactivate()
	{
		_BgrFade._EvEndShowing -= EvDialogItemsEndHiding;
		_BgrFade._EvEndHiding -= EvBgrEndHidingMenu;
	
		if (GameSettings.SelectedStage != 0)
		{
			DisableCamera();
		}
		
		_DialogStatistics.SetActive(false);
		
		if (_BgrFade.Visible)
		{
			_BgrFade.SetVisible(false);
		}
	}
	
	private void	DisableCamera()
	{
		_LoadingCamera.enabled = false;
	}
	
	//Main load stage callback
	public void		EvDialogItemsEndHiding()
	{
		// This is also called directly at the end of LoadStageAsync, and Deactivate drops both
		// background subscriptions so a later fade does not re-enter the sequence.
		_BgrFade._EvEndShowing -= EvDialogItemsEndHiding;
		Deactivate();
		
		if (_LoadingMenuIcon != null)
			_LoadingMenuIcon.Reset();
		
		if (GameSettings.SelectedStage != 0)
		{	
			TSingleton<FadeScreen>.singleton.SetVisble(true);
			StartCoroutine(DelayedFadeIn());
		}
		else
		{
			TSingleton<FadeScreen>.singleton.SetVisble(false);
		}
	}
	
	IEnumerator DelayedFadeIn()
	{
		yield return new WaitForSeconds(0.5f);
		TSingleton<FadeScreen>.singleton.Visible = false;
	}
	
	void	LoadStage()
	{
		if (!string.IsNullOrEmpty(_SceneToLoadOverride))
		{
			StartCoroutine(LoadStageAsync(_SceneToLoadOverride));
			_SceneToLoadOverride = null;
		}
		else
		{
			// Stage numbers above 9 wrap back to normal stage 1, so a SelectedStage of 10 loads
			// stage 1.
			if (GameSettings.SelectedStage > 9)
			{
				GameSettings.SelectedStage = 1;
				GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
			}
			
			if (!m_bLoadSelectStage && PlayerPrefsWrapper.GetInt("BackFromExtrasDialog", 0) == 0)
			{
				if (GameSettings.SelectedStage == 0)
					StartCoroutine(LoadStageAsync(GameSettings.SelectedStageFileName));
				else
					StartCoroutine(LoadStageAsync(GameSettings.SelectedStageFileName));
			}
			else
			{
				// The flag applies to one load only: LoadSelectStage sets it, and clearing it here
				// means the following load uses the selected stage again.
				m_bLoadSelectStage = false;
				StartCoroutine(LoadStageAsync("SelectStage"));
			}
		}
	}
	
	public void		LoadSelectStage()
	{
		m_bLoadSelectStage = true;
		Visible = true;
	}
	
	IEnumerator LoadStageAsync(string strStageName) 
	{
		AsyncOperation asyncOp = Application.LoadLevelAsync(strStageName);
		// With activation held back, Unity stops the load at progress 0.9. The steps below wait
		// for that point, play the menu icon and pause 0.3 seconds before letting the new scene
		// switch in.
		asyncOp.allowSceneActivation = false;
	
		while (asyncOp.progress < 0.9f) 
		{
			yield return 0;
		}
		
		yield return new WaitForEndOfFrame();
		
		if (_LoadingMenuIcon != null)
			_LoadingMenuIcon.Play();
		
		yield return new WaitForSeconds(0.3f);
		
		asyncOp.allowSceneActivation = true;
		
		while (!asyncOp.isDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		EvDialogItemsEndHiding();

		if (EventStartNewGame != null) EventStartNewGame();

		// The background is shown again here, but its end-of-showing handler was already removed,
		// so the load sequence does not restart.
		if (GameSettings.SelectedStage != 0)
		{
			_BgrFade.Visible = true;
		}
	}
	
	//Intermediate callback to load stage
	void		EvBgrEndHidingMenu()
	{
		_BgrFade._EvEndHiding -= EvBgrEndHidingMenu;
		TSingleton<FadeScreen>.singleton.SetVisble(true);
		LoadStage();
	}

	private void	EvIntroStarted()
	{
		_LoadingIcon.Show(false);
		StartCoroutine(ChangeResolution());
		// HideAnimatedIcon unsubscribes this handler and disables the loading camera another 0.5
		// seconds later, about one second after the intro starts.
		Invoke("HideAnimatedIcon", 0.5f);
	}
	
	IEnumerator ChangeResolution()
	{
		yield return new WaitForEndOfFrame();
		ScreenManager.SetLowResolution(false);
	}
	
	private void HideAnimatedIcon()
	{
		Intro.EventIntroStarted -= EvIntroStarted;
		_LoadingIcon.Show(false);
		Invoke("DisableCamera", 0.5f);
	}
}
