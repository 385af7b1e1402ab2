/*
 * The start menu of the main menu scene. Play goes on to the stage selector, or to the intro
 * while it has not been played; the intro button plays the intro again; options fades over to
 * the options dialog. Starting the intro raises EventStartIntro (the music makes way for it).
 */
using System;
using UnityEngine;

public class DialogStartMenu : TDialog
{
	public static event Action EventStartIntro;

	[Header("DialogStartMenu")]
	public string		_DialogOptions = "DialogOptions";

	private bool		m_bLeaving = false;

	public override void OnDestroy()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToIntro;
		FadeScreen.EventEndShowing -= EvEndFadingToSelectStage;
		FadeScreen.EventEndShowing -= EvEndFadingToOptions;

		base.OnDestroy();
	}

	// The menu comes in under the fade of the scene that loaded it.
	protected override void Start()
	{
		base.Start();

		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	public override void ShowDialog()
	{
		base.ShowDialog();

		m_bLeaving = false;

		GamePadSetFocus(GetDialogComponent("BtnPlay"));
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch (coDialogComponent.name)
		{
			case "BtnPlay":
				EvBtnPlayPressed();
				break;
			case "BtnIntro":
				EvBtnIntroPressed();
				break;
			case "BtnOptions":
				EvBtnOptionsPressed();
				break;
		}
	}

	void EvBtnPlayPressed()
	{
		if (SaveGame.IsIntroPlayed)
			FadeOut(EvEndFadingToSelectStage);
		else
			EvBtnIntroPressed();
	}

	void EvBtnIntroPressed()
	{
		if (m_bLeaving)
			return;

		if (EventStartIntro != null)
			EventStartIntro();

		FadeOut(EvEndFadingToIntro);
	}

	void EvBtnOptionsPressed()
	{
		FadeOut(EvEndFadingToOptions);
	}

	void FadeOut(Action evEndFading)
	{
		if (m_bLeaving)
			return;
		m_bLeaving = true;

		FadeScreen.EventEndShowing -= evEndFading;
		FadeScreen.EventEndShowing += evEndFading;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	// The intro is stage 0, flown with the fourth ship, as on the first start.
	void EvEndFadingToIntro()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToIntro;

		HideDialog();

		GameSettings.SelectedShip = 3;
		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		GameSettings.SelectedStage = 0;
		PlayerPrefsWrapper.SetInt("ShowStageSelector", 0);

		TSingleton<LevelLoadingScreen>.singleton.Visible = true;
	}

	void EvEndFadingToSelectStage()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToSelectStage;

		HideDialog();

		PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
		TSingleton<LevelLoadingScreen>.singleton.LoadSelectStage();
	}

	void EvEndFadingToOptions()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToOptions;

		HideDialog();
		TSingleton<DialogManager>.singleton.ShowDialog(_DialogOptions);
		TSingleton<FadeScreen>.singleton.Visible = false;
	}
}
