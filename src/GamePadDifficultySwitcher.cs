/*
 * Dialog component that turns gamepad left/right and L1/R1 presses into EventSwitchDifficulty
 * requests, with true meaning the next difficulty and false the previous, while up, down, A and X
 * go to _PadData entries through SetNextComponent. When selected during a tournament stage while
 * PlatformIsLoggingIn is false, it passes _BtnLogIn to SetNextComponent instead.
 */
using UnityEngine;
using System;

public class GamePadDifficultySwitcher : TDialogComponent
{
    public event Action<bool> EventSwitchDifficulty;

    public override bool IsSelected
    {
        get
        {
            return base.IsSelected;
        }
        set
        {
            base.IsSelected = value;

            if (value)
            {
                // Checked only when selection turns on; deselecting never redirects.
                if (GameSettings.SelectedStageType == GameSettings.EStageType.TOURNAMENT && !IDGameCenterWrapper.singleton.PlatformIsLoggingIn)
                {
                    SetNextComponent(_BtnLogIn);
                }
            }
        }
    }

    public TDialogComponent[] _BtnLogIn;
    public TDialogComponent _BtnStartGame;

    protected override void Awake()
    {
        base.Awake();

        // Starts deselected; the setter runs with false, so the tournament check is skipped.
        IsSelected = false;
    }

    /// <summary>
    /// The performAction argument is not used, and buttons not listed here are ignored.
    /// </summary>
    public override void EvGamePadButtonPressed(GameInput.EGamePadButton eButton, System.Action<TDialogComponent, int, Camera> performAction)
    {
        switch (eButton)
        {
            case GameInput.EGamePadButton.DPadLeft:
                SwitchToNextDifficulty(false);
                break;

            case GameInput.EGamePadButton.DPadRight:
                SwitchToNextDifficulty(true);
                break;

            case GameInput.EGamePadButton.DPadUp:
                SetNextComponent(_PadData._OnPressedUp);
                break;

            case GameInput.EGamePadButton.DPadDown:
                SetNextComponent(_PadData._OnPressedDown);
                break;


            case GameInput.EGamePadButton.ButtonL1:
                SwitchToNextDifficulty(false);
        	    break;

			case GameInput.EGamePadButton.ButtonR1:
                SwitchToNextDifficulty(true);
                break;

			case GameInput.EGamePadButton.ButtonA:
            case GameInput.EGamePadButton.ButtonX:
                SetNextComponent(_PadData._OnActionPerform);
                break;
        }
    }

    void SwitchToNextDifficulty(bool bNext)
    {
        if (EventSwitchDifficulty != null)
        {
            EventSwitchDifficulty(bNext);
        }
    }
}
