/*
 * Dialog component that maps left input (DPadLeft or L1) and right input (DPadRight or R1) to
 * EventPerformAction carrying _LeftComponent or _RightComponent, and passes up and down to
 * _PadData entries through SetNextComponent.
 */
using UnityEngine;
using System;

public class GamePadGUIBtnLeftRight : TDialogComponent
{
    public TDialogComponent _LeftComponent;
    public TDialogComponent _RightComponent;

    public event Action<TDialogComponent, int, Camera> EventPerformAction;

    protected override void Awake()
    {
        base.Awake();

        IsSelected = false;
    }

    /// <summary>
    /// A and X are not handled here, and the performAction argument is not used.
    /// </summary>
    public override void EvGamePadButtonPressed(GameInput.EGamePadButton eButton, System.Action<TDialogComponent, int, Camera> performAction)
    {
        switch (eButton)
        {
            case GameInput.EGamePadButton.DPadLeft:
            case GameInput.EGamePadButton.ButtonL1:
                PerformAction(_LeftComponent);
                break;

            case GameInput.EGamePadButton.DPadRight:
            case GameInput.EGamePadButton.ButtonR1:
                PerformAction(_RightComponent);
                break;

            case GameInput.EGamePadButton.DPadUp:
                SetNextComponent(_PadData._OnPressedUp);
                break;

            case GameInput.EGamePadButton.DPadDown:
                SetNextComponent(_PadData._OnPressedDown);
                break;
        }
    }

    void PerformAction(TDialogComponent coDialogComponent)
    {
        if (EventPerformAction != null)
        {
            // Always sends -1 and a null camera along with the chosen component; with no
            // subscribers, the press does nothing.
            EventPerformAction(coDialogComponent, -1, null);
        }
    }
}
