/*
 * The pause dialog of a stage (its object is "DialogQuitGame", shown by the game panel's pause
 * button while time stands still). Resume hides it and lets the game panel take time up again.
 * Restart, main menu and quit fade out first; at the end of the fade time runs normally again
 * and the stage is left: restart loads the stage's scene again with the stage selector on the
 * same stage, main menu loads the main menu scene, quit goes back to the stage selector.
 * The Btn* events are raised on the press, EventRestartStage and EventQuitStage when the stage is
 * left.
 */
using System;
using UnityEngine;

public class DialogQuitStage : TDialog
{
	public static event Action EventBtnResumePressed;
	public static event Action EventBtnRestartPressed;
	public static event Action EventBtnMainMenuPressed;
	public static event Action EventRestartStage;
	public static event Action EventQuitStage;

	enum ELeaveTo
	{
		RESTART,
		MAIN_MENU,
		STAGE_SELECTOR
	}

	[Header("DialogQuitStage")]
	public TextMesh		_TextStageName;
	[LocalizationID]
	public string		_StageLocalizationID;
	[LocalizationID]
	public string		_BonusStageLocalizationID;
	public string		_MainMenuScene = "MainMenu";

	private bool		m_bLeaving = false;
	private ELeaveTo	m_eLeaveTo = ELeaveTo.STAGE_SELECTOR;

	public override void Awake()
	{
		base.Awake();

		HideDialog();
	}

	public override void OnDestroy()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToLeave;

		base.OnDestroy();
	}

	public override void ShowDialog()
	{
		base.ShowDialog();

		m_bLeaving = false;

		if (_TextStageName != null)
			_TextStageName.text = GetStageName();

		GamePadSetFocus(GetDialogComponent("BtnResume"));
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch (coDialogComponent.name)
		{
			case "BtnResume":
				EvBtnResumePressed();
				break;
			case "BtnRestart":
				EvBtnRestartPressed();
				break;
			case "BtnMainMenu":
				EvBtnMainMenuPressed();
				break;
			case "BtnQuit":
				EvBtnQuitPressed();
				break;
		}
	}

	public override void EvKeyESCPressed()
	{
		EvBtnResumePressed();

		base.EvKeyESCPressed();
	}

	string GetStageName()
	{
		switch (GameSettings.SelectedStageType)
		{
			case GameSettings.EStageType.NORMAL:
				return TSingleton<LocalizationManager>.singleton.GetText(_StageLocalizationID) + " " + GameSettings.SelectedStage.ToString("D2");
			case GameSettings.EStageType.BONUS:
				return TSingleton<LocalizationManager>.singleton.GetText(_BonusStageLocalizationID) + " " + GameSettings.SelectedStage.ToString("D2");
		}
		return string.Empty;
	}

	void EvBtnResumePressed()
	{
		if (m_bLeaving)
			return;

		HideDialog();

		if (EventBtnResumePressed != null)
			EventBtnResumePressed();
	}

	void EvBtnRestartPressed()
	{
		if (m_bLeaving)
			return;

		if (EventBtnRestartPressed != null)
			EventBtnRestartPressed();

		Leave(ELeaveTo.RESTART);
	}

	void EvBtnMainMenuPressed()
	{
		if (m_bLeaving)
			return;

		if (EventBtnMainMenuPressed != null)
			EventBtnMainMenuPressed();

		Leave(ELeaveTo.MAIN_MENU);
	}

	void EvBtnQuitPressed()
	{
		if (m_bLeaving)
			return;

		Leave(ELeaveTo.STAGE_SELECTOR);
	}

	void Leave(ELeaveTo eLeaveTo)
	{
		m_bLeaving = true;
		m_eLeaveTo = eLeaveTo;

		FadeScreen.EventEndShowing -= EvEndFadingToLeave;
		FadeScreen.EventEndShowing += EvEndFadingToLeave;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	void EvEndFadingToLeave()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToLeave;

		HideDialog();

		// The game panel held time still under the pause; the next scene runs at normal speed.
		Time.timeScale = 1.0f;
		Time.fixedDeltaTime = 0.02f;
		AudioListener.volume = 1.0f;

		switch (m_eLeaveTo)
		{
			case ELeaveTo.RESTART:
				if (EventRestartStage != null)
					EventRestartStage();

				PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
				TSingleton<LevelLoadingScreen>.singleton.Visible = true;
				break;

			case ELeaveTo.MAIN_MENU:
				if (EventQuitStage != null)
					EventQuitStage();

				Application.LoadLevel(_MainMenuScene);
				break;

			default:
				if (EventQuitStage != null)
					EventQuitStage();

				PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
				TSingleton<LevelLoadingScreen>.singleton.LoadSelectStage();
				break;
		}
	}
}
