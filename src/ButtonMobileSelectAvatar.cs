using UnityEngine;

public class ButtonMobileSelectAvatar : TButtonSFR {
    public enum EUnlockType {
        NONE,
        PRESTIGE,
        PURCHASE
    }

    // The selected state contains an avatar image
    [Header("SelectAvatar")]
    public GameObject _Selected;
    public GameObject _NotSelected;
    // The avatar root contains the current avatar selection image
    public Transform _AvatarRoot;

    public int _AvatarID;

    public event System.Action<ButtonMobileSelectAvatar> EventAvatarPressed;

    // Obtain the current avatar image
    public GameObject Avatar {
        get {
            if (_AvatarRoot != null && _AvatarRoot.childCount > 0) {
                return _AvatarRoot.GetChild(0).gameObject;
            } else {
                return null;
            }
        }
        set {
            if (_AvatarRoot != null) {
                // Destroy any old avatar
                for (int i = 0; i < _AvatarRoot.childCount; i++) {
                    Destroy(_AvatarRoot.GetChild(i).gameObject);
                }

                // Attach the new avatar
                if (value != null) {
                    value.transform.SetParent(_AvatarRoot, false);
                }
            }
        }
    }

    public int AvatarID {
        get {
            return _AvatarID;
        }
    }
    
    public virtual EUnlockType UnlockType {
        get {
            return EUnlockType.NONE;
        }
    }

    public virtual int UnlockValue {
        get {
            return 0;
        }
    }

    public virtual bool IsUnlocked {
        get {
            return true; // Default to visible
        }

        set {
            // Do nothing
        }
    }

    public virtual bool CanUnlock {
        get {
            return true; // Can always attempt to unlock
        }
    }
    
    public override bool IsSelected {
        get { return base.IsSelected; }
        set {
            // We need to link the selected flag of the button with the avatar images
            base.IsSelected = value;
            _Selected.SetActive(value);
            _NotSelected.SetActive(!value);
        }
    }

    public virtual void Init() {
    }

    public override bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, System.Action<TDialogComponent, int, Camera> performAction) {
        if (m_nTouchID == nID) {
            FireEventAvatarPressed();

            PlayAudio(_SfxOnTouchClick);
            return true;
        }

        return false;
    }

    protected void FireEventAvatarPressed() {
        if (EventAvatarPressed != null) {
            EventAvatarPressed(this);
        }
    }
}
