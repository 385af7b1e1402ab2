/*
 * The options of the main menu: sound and music volume on two sliders, the kind of touch control,
 * and the ways to the language, help and credits dialogs (each fades over and comes back here
 * when it is left). Back saves the settings and fades back to the start menu.
 */
using UnityEngine;

public class DialogOptions : TDialog
{
	[Header("DialogOptions")]
	public TSlider		_SliderSfx;
	public TSlider		_SliderMusic;
	public TCheckBox	_CheckBoxRelativeTouch;
	public string		_DialogBack = "DialogStartMenu";

	private string		m_strNextDialog = null;

	public override void Awake()
	{
		base.Awake();

		if (_SliderSfx != null)
			_SliderSfx.EventValueChanged += EvSfxVolumeChanged;
		if (_SliderMusic != null)
			_SliderMusic.EventValueChanged += EvMusicVolumeChanged;

		HideDialog();
	}

	public override void OnDestroy()
	{
		if (_SliderSfx != null)
			_SliderSfx.EventValueChanged -= EvSfxVolumeChanged;
		if (_SliderMusic != null)
			_SliderMusic.EventValueChanged -= EvMusicVolumeChanged;

		FadeScreen.EventEndShowing -= EvEndFadingToDialog;

		base.OnDestroy();
	}

	public override void ShowDialog()
	{
		base.ShowDialog();

		m_strNextDialog = null;

		if (_SliderSfx != null)
			_SliderSfx.Value = GameSettings.SfxVolume;
		if (_SliderMusic != null)
			_SliderMusic.Value = GameSettings.MusicVolume;

		RefreshControlType();

		GamePadSetFocus(GetDialogComponent("BtnBack"));
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch (coDialogComponent.name)
		{
			case "BtnControlType":
				EvBtnControlTypePressed();
				break;
			case "BtnLanguage":
				FadeToDialog("DialogLanguage");
				break;
			case "BtnHelp":
				FadeToDialog("DialogHelp");
				break;
			case "BtnCredits":
				FadeToDialog("DialogCredits");
				break;
			case "BtnBack":
				EvBtnBackPressed();
				break;
		}
	}

	public override void EvKeyESCPressed()
	{
		EvBtnBackPressed();

		base.EvKeyESCPressed();
	}

	void EvSfxVolumeChanged(float fValue)
	{
		GameSettings.SfxVolume = fValue;
	}

	void EvMusicVolumeChanged(float fValue)
	{
		GameSettings.MusicVolume = fValue;
	}

	// Touch under the finger or relative to where the finger went down.
	void EvBtnControlTypePressed()
	{
		if (GameSettings.ControlType == GameSettings.EControlType.RELATIVE_TOUCH)
			GameSettings.ControlType = GameSettings.EControlType.TOUCH;
		else
			GameSettings.ControlType = GameSettings.EControlType.RELATIVE_TOUCH;

		RefreshControlType();
	}

	void RefreshControlType()
	{
		if (_CheckBoxRelativeTouch != null)
			_CheckBoxRelativeTouch.Selected = GameSettings.ControlType == GameSettings.EControlType.RELATIVE_TOUCH;
	}

	void EvBtnBackPressed()
	{
		GameSettings.SaveConfig();

		FadeToDialog(_DialogBack);
	}

	void FadeToDialog(string strDialog)
	{
		if (m_strNextDialog != null)
			return;
		m_strNextDialog = strDialog;

		FadeScreen.EventEndShowing -= EvEndFadingToDialog;
		FadeScreen.EventEndShowing += EvEndFadingToDialog;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	void EvEndFadingToDialog()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToDialog;

		string strDialog = m_strNextDialog;
		HideDialog();
		TSingleton<DialogManager>.singleton.ShowDialog(strDialog);
		TSingleton<FadeScreen>.singleton.Visible = false;
	}
}
