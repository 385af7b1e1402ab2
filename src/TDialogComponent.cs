/*
 * Base for dialog widgets. It routes touch events by raycasting against _Collider and holding the
 * ID of the touch that hit it, then runs the supplied performAction in the phase chosen by
 * _ReactionType. It moves gamepad focus through the neighbour arrays in PadData, announcing each
 * move through EvSelectNextComponent rather than applying it here. Visibility goes through the
 * DialogInOut when one is assigned; otherwise it toggles the GameObject and raises the end-of-show
 * or end-of-hide callback at once.
 */
using System;
using UnityEngine;

/// <summary>
/// Base dialog component
/// </summary>
public class TDialogComponent : MonoBehaviour
{
    [Serializable]
    public class PadData
    {
        public TDialogComponent[] _OnPressedRight;
        public TDialogComponent[] _OnPressedLeft;
        public TDialogComponent[] _OnPressedUp;
        public TDialogComponent[] _OnPressedDown;
        public TDialogComponent[] _OnActionPerform;
        public DialogInOut _InOutSelected;
        public GameObject _Selected;
        /// <summary>
        /// Starts true, so the first set to false counts as a change and updates the indicator.
        /// </summary>
        private bool m_bSelected = true;

        public bool Selected
        {
            get
            {
                return m_bSelected;
            }
            set
            {
                // Only a change touches the indicator, and _Selected is used only when
                // _InOutSelected is unassigned.
                if (m_bSelected != value)
                {
                    m_bSelected = value;
                    if (_InOutSelected != null)
                    {
                        _InOutSelected.Visible = m_bSelected;
                    }
                    else if (_Selected != null)
                    {
                        _Selected.SetActive(m_bSelected);
                    }
                }
            }
        }
    }

    public enum EReactionType
    {
        OnTouchDown,
        OnTouchUp,
        OnClick
    }

    public Action<string> EvComponentEndShowing;
    public Action<string> EvComponentEndHiding;
    public Action<TDialogComponent> EvSelectNextComponent;
    public Action<bool> EventSelectedChanged;

    public Collider _Collider;
    public DialogInOut _ComponentInOut;
    public EReactionType _ReactionType;
    /// <summary>
    /// Must be assigned before IsSelected or gamepad navigation is used, because both read it
    /// directly.
    /// </summary>
    public PadData _PadData = null;
    public bool _LockInput = true;
    /// <summary>
    /// Sentinel meaning no touch is held; gamepad actions also pass it as their ID.
    /// </summary>
    protected const int INVALID_TOUCH = -1;
    protected int m_nTouchID = INVALID_TOUCH;

    public virtual bool IsSelected
    {
        get
        {
            return _PadData.Selected;
        }
        set
        {
            // EventSelectedChanged fires only on a real change.
            if (_PadData.Selected != value)
            {
                _PadData.Selected = value;

                if (EventSelectedChanged != null)
                    EventSelectedChanged(value);
            }
        }
    }

    public virtual bool Visible
    {
        get
        {
            if (_ComponentInOut)
                return _ComponentInOut.Visible;

            // Uses activeInHierarchy while IsActive uses activeSelf, so a component under an
            // inactive parent is active but not visible.
            return gameObject.activeInHierarchy;
        }
        set
        {
            // With a helper, the end callbacks arrive through the handlers hooked up in Awake, not
            // from here.
            if (_ComponentInOut)
            {
                _ComponentInOut.Visible = value;
                return;
            }

            // Without a helper the change is immediate, so the end callback fires right after
            // SetActive.
            gameObject.SetActive(value);

            if (value)
            {
                EvEndShowing();
            }
            else
            {
                EvEndHiding();
            }
        }
    }

    public virtual bool IsActive
    {
        get
        {
            if (_ComponentInOut)
                return _ComponentInOut.IsActive;

            return gameObject.activeSelf;
        }
    }

    public virtual bool Enabled
    {
        get
        {
            // Base components are always enabled and ignore the setter; TButtonSFR overrides both.
            return true;
        }
        set
        {
        }
    }

    protected virtual void Awake()
    {
        // Subclasses that override Awake must call base.Awake, or the helper's end events are
        // never hooked up.
        if (_ComponentInOut != null)
        {
            _ComponentInOut._EvEndHiding += EvEndHiding;
            _ComponentInOut._EvEndShowing += EvEndShowing;
        }
    }

    public virtual bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
    {
        // Reset first, so a missed press also drops any touch held before.
        m_nTouchID = INVALID_TOUCH;

        RaycastHit hitInfo;
        if (IsActive && _Collider != null && _Collider.Raycast(coRay, out hitInfo, Mathf.Infinity))
        {
            m_nTouchID = nID;
            // Only the down phase acts here; the up and click phases are handled in EvBtnUp and
            // EvBtnClick.
            if (_ReactionType == EReactionType.OnTouchDown && performAction != null)
            {
                performAction(this, nID, coCamera);
            }
        }
        return (m_nTouchID != INVALID_TOUCH);
    }

    public virtual void EvBtn(TDialog.InputData cInputData) { }

    public virtual bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
    {
        if (m_nTouchID == nID)
        {
            // Cleared before the raycast, so the touch is released even when the action does not
            // run.
            m_nTouchID = INVALID_TOUCH;

            RaycastHit hitInfo;
            // The action runs only when the release ray still hits the collider.
            if (_ReactionType == EReactionType.OnTouchUp && performAction != null && _Collider.Raycast(coRay, out hitInfo, Mathf.Infinity))
            {
                performAction(this, nID, coCamera);
            }

            return true;
        }
        return false;
    }

    public virtual bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
    {
        if (m_nTouchID == nID)
        {
            if (_ReactionType == EReactionType.OnClick && performAction != null)
            {
                performAction(this, nID, coCamera);
            }
            // True for the matching touch even without an action.
            return true;
        }
        return false;
    }

    public virtual void EvGamePadSelected(bool bSelected)
    {
        _PadData.Selected = bSelected;
    }

    public virtual void EvGamePadButtonPressed(GameInput.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
        switch (eButton)
        {
            // Buttons other than the D-pad and A are ignored.
            case GameInput.EGamePadButton.DPadLeft:
                SetNextComponent(_PadData._OnPressedLeft);
                break;
            case GameInput.EGamePadButton.DPadRight:
                SetNextComponent(_PadData._OnPressedRight);
                break;
            case GameInput.EGamePadButton.DPadUp:
                SetNextComponent(_PadData._OnPressedUp);
                break;
            case GameInput.EGamePadButton.DPadDown:
                SetNextComponent(_PadData._OnPressedDown);
                break;
            case GameInput.EGamePadButton.ButtonA:
                EvGamePadBtnDown(performAction);
                break;
        }
    }

    public virtual void EvGamePadButtonReleased(GameInput.EGamePadButton eButton, Action<TDialogComponent, int, Camera> performAction)
    {
    }

    public void SetNextComponent(TDialogComponent[] tComponents)
    {
        // Picks the first selectable entry in array order; for example, [hidden, B, C] selects B.
        // When no entry is eligible, nothing happens and no focus sound plays.
        for (int i = 0; i < tComponents.Length; i++)
        {
            if (CanBeSelected(tComponents[i]))
            {
                PlaySwitchGamePadFocus();
                if (EvSelectNextComponent != null)
                    EvSelectNextComponent(tComponents[i]);
                break;
            }
        }
    }

    public void SetNextComponent(TDialogComponent coComponent)
    {
        if (CanBeSelected(coComponent))
        {
            PlaySwitchGamePadFocus();
            if (EvSelectNextComponent != null)
                EvSelectNextComponent(coComponent);
        }
    }

    protected bool CanBeSelected(TDialogComponent coComponent)
    {
        // All five conditions must hold, and activeInHierarchy excludes components under inactive
        // parents even when Visible comes from a helper.
        return (coComponent != null && coComponent.Visible && coComponent.IsActive && coComponent.Enabled && coComponent.gameObject.activeInHierarchy);
    }

    public virtual void EvGamePadBtnDown(Action<TDialogComponent, int, Camera> performAction)
    {
        if (Visible && IsActive)
        {
            if (performAction != null)
            {
                performAction(this, INVALID_TOUCH, null);
            }
            // Focus moves after the action, even when no action was given.
            SetNextComponent(_PadData._OnActionPerform);
        }
    }

    public virtual void EvGamePadBtnUp(Action<TDialogComponent, int, Camera> performAction)
    {
    }

    public virtual void EvEndShowing()
    {
        if (EvComponentEndShowing != null)
            EvComponentEndShowing(name);
    }

    public virtual void EvEndHiding()
    {
        if (EvComponentEndHiding != null)
            EvComponentEndHiding(name);
    }

    public virtual void SetVisible(bool bVisible)
    {
        if (_ComponentInOut)
        {
            _ComponentInOut.SetVisible(bVisible);
            return;
        }

        // Differs from the Visible setter only in calling the helper's SetVisible rather than its
        // Visible property.
        gameObject.SetActive(bVisible);

        if (bVisible)
        {
            EvEndShowing();
        }
        else
        {
            EvEndHiding();
        }
    }

    /// <summary>
    /// Empty hook run before each focus change, which subclasses may override.
    /// </summary>
    public virtual void PlaySwitchGamePadFocus()
    {
    }
}
