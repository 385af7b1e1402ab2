/*
 * Dialog component of the stage map that turns gamepad left/right and L1/R1 presses into
 * EventSwitchToStage requests: the stage button before or after the selected stage is handed
 * on, and the stage selector presses it as if it had been touched. Up, down, A and X go to
 * _PadData entries through SetNextComponent, as in GamePadDifficultySwitcher.
 */
using UnityEngine;
using System;

public class GamePadStageSwitcher : TDialogComponent
{
	public event Action<TDialogComponent> EventSwitchToStage;

	// The stage buttons in their order on the map.
	public TDialogComponent[] _StageButtons;

	private int m_nCurrentStage = 0;

	protected override void Awake()
	{
		base.Awake();

		IsSelected = false;
	}

	public override void EvGamePadButtonPressed(GameInput.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
	{
		switch (eButton)
		{
			case GameInput.EGamePadButton.DPadLeft:
			case GameInput.EGamePadButton.ButtonL1:
				SwitchToStage(-1);
				break;

			case GameInput.EGamePadButton.DPadRight:
			case GameInput.EGamePadButton.ButtonR1:
				SwitchToStage(1);
				break;

			case GameInput.EGamePadButton.DPadUp:
				SetNextComponent(_PadData._OnPressedUp);
				break;

			case GameInput.EGamePadButton.DPadDown:
				SetNextComponent(_PadData._OnPressedDown);
				break;

			case GameInput.EGamePadButton.ButtonA:
			case GameInput.EGamePadButton.ButtonX:
				SetNextComponent(_PadData._OnActionPerform);
				break;
		}
	}

	// Steps from the selected stage over the buttons that are shown, and stops at the ends.
	void SwitchToStage(int nDirection)
	{
		if (_StageButtons == null || _StageButtons.Length == 0)
			return;

		int nIndex = FindSelectedStage();
		for (int i = nIndex + nDirection; i >= 0 && i < _StageButtons.Length; i += nDirection)
		{
			if (_StageButtons[i] != null && _StageButtons[i].gameObject.activeInHierarchy)
			{
				m_nCurrentStage = i;

				if (EventSwitchToStage != null)
					EventSwitchToStage(_StageButtons[i]);
				return;
			}
		}
	}

	// The button of the stage selected in GameSettings (named as the selector names them), else
	// the one this switcher moved to last.
	int FindSelectedStage()
	{
		string strName;
		switch (GameSettings.SelectedStageType)
		{
			case GameSettings.EStageType.BONUS:
				strName = "btnstage_b" + GameSettings.SelectedStage;
				break;
			case GameSettings.EStageType.TOURNAMENT:
				strName = "btnstage_tournament";
				break;
			default:
				strName = "btnstage_" + GameSettings.SelectedStage;
				break;
		}

		for (int i = 0; i < _StageButtons.Length; ++i)
		{
			if (_StageButtons[i] != null && _StageButtons[i].name == strName)
				return i;
		}

		return Mathf.Clamp(m_nCurrentStage, 0, _StageButtons.Length - 1);
	}
}
