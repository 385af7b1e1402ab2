/*
 * Confirmation dialog for unlocking an avatar. Show formats the star count and the price, chooses
 * the available or not-available block from the button's CanUnlock, places the avatar prefab under
 * the preview root, then sets Visible. Visible never toggles the object directly. It turns on the
 * fade screen and subscribes a one-shot handler that activates or deactivates the dialog when the
 * fade finishes showing, then turns the fade off again.
 */
using TWCore;
using UnityEngine;

public class PanelPurchaseAvatarConfirm : MonoBehaviour
{
    public TButtonSFR _BtnYes;
    public TButtonSFR _BtnNo;
	public Transform _SelectedAvatarRoot;
    public TextMesh _CurrentNumStars;

    [Header("Available")]
    public GameObject _RootAvailable;
    public TextMesh _PriceAvailable;

    [Header("Not Available")]
    public GameObject _RootNotAvailable;
    public TextMesh _PriceNotAvailable;

    private ButtonMobileSelectAvatar m_pBtnSelectedAvatar = null;    public ButtonMobileSelectAvatar BtnSelectedAvatar { get { return m_pBtnSelectedAvatar; } }

    private string m_strPrice = string.Empty;
    private string m_strCurrentNumStars = string.Empty;

    protected bool Visible
    {
        get { return gameObject.activeSelf; }
        set
        {
            if (value)
            {
                // Removing before adding keeps the handler attached only once if Show is called
                // again before the fade ends.
                FadeScreen.EventEndShowing -= FadeScreenEndShowingToShowDialog;
                FadeScreen.EventEndShowing += FadeScreenEndShowingToShowDialog;
                TSingleton<FadeScreen>.singleton.Visible = true;
            }
            else
            {
                FadeScreen.EventEndShowing -= FadeScreenEndShowingToHideDialog;
                FadeScreen.EventEndShowing += FadeScreenEndShowingToHideDialog;
                TSingleton<FadeScreen>.singleton.Visible = true;
            }
        }
    }

    private void Awake()
    {
        // The authored texts are kept as format strings and reused on every Show; both price
        // fields are formatted from the not-available mesh's template.
        m_strPrice = _PriceNotAvailable.text;
        m_strCurrentNumStars = _CurrentNumStars.text;
        FadeScreen.EventEndShowing -= FadeScreenEndShowingToShowDialog;
        FadeScreen.EventEndShowing -= FadeScreenEndShowingToHideDialog;
    }

    public void Show(ButtonMobileSelectAvatar pButton)
    {
        m_pBtnSelectedAvatar = pButton;
        _CurrentNumStars.text = string.Format(m_strCurrentNumStars, SaveGame.CurrentNumCollectedStars);
        _RootAvailable.SetActive(pButton.CanUnlock);
        _RootNotAvailable.SetActive(!pButton.CanUnlock);
        // Yes is disabled whenever CanUnlock is false.
        _BtnYes.Enabled = pButton.CanUnlock;
        if (pButton.CanUnlock)
        {
            _PriceAvailable.text = string.Format(m_strPrice, pButton.UnlockValue);
        }
        else
        {
            _PriceNotAvailable.text = string.Format(m_strPrice, pButton.UnlockValue);
        }
        SetAvatar(TSingleton<AvatarsManager>.singleton.GetAvatarPrefab(pButton.AvatarID));

        Visible = true;
    }

    public void Hide()
    {
        Visible = false;
    }

    private void FadeScreenEndShowingToShowDialog()
    {
        // Detaches itself so that later fades started elsewhere do not reopen the dialog.
        FadeScreen.EventEndShowing -= FadeScreenEndShowingToShowDialog;

        gameObject.SetActive(true);

        TSingleton<FadeScreen>.singleton.Visible = false;
    }

    private void FadeScreenEndShowingToHideDialog()
    {
        FadeScreen.EventEndShowing -= FadeScreenEndShowingToHideDialog;

        // Clears the preview before deactivating, so the avatar does not remain for the next Show.
        SetAvatar(null);
        gameObject.SetActive(false);

        TSingleton<FadeScreen>.singleton.Visible = false;
    }

	private void SetAvatar(GameObject goAvatar)
    {
		// Destroy is deferred to the end of the frame, so childCount and the indices stay stable
		// through the loop, and the new avatar, parented afterwards, is not among the children
		// removed.
		if (_SelectedAvatarRoot != null)
        {
			for (int childIndex = 0; childIndex < _SelectedAvatarRoot.childCount; ++childIndex)
            {
                Destroy(_SelectedAvatarRoot.GetChild(childIndex).gameObject);
            }
            if (goAvatar != null)
            {
				goAvatar.transform.SetParent(_SelectedAvatarRoot, false);
            }
        }
    }
}
