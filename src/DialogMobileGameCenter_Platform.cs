/*
 * Provides the platform steps that the shared dialog code calls; the Android social panel and
 * switcher are used and the iOS root is hidden. ShowDialogPlatformSpecific counts dialog visits to
 * schedule the push prompt and chooses between the login panel and the updating state.
 * InitSlotsPlatformSpecific hands the built slots plus the invite button to the scroll list.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class DialogMobileGameCenter : TDialog
{
    /// <summary>
    /// Android
    /// </summary>
    protected void ShowDialogPlatformSpecific()
    {
        // Until the prompt has been shown, each show increments "DGC_NumNoti". The first show
        // makes it 1 and schedules nothing; from the second show on (2 or more) the prompt opens
        // when the fade next finishes hiding.
        if (PlayerPrefsWrapper.GetInt("DGC_SNoti", 0) == 0)
        {
            int nNumNoti = PlayerPrefsWrapper.GetInt("DGC_NumNoti", 0);

            nNumNoti += 1;

            PlayerPrefsWrapper.SetInt("DGC_NumNoti", nNumNoti);
            
            if (nNumNoti >= 2)
            {
                FadeScreen.EventEndHiding -= EvShowNotificationDialog;
                FadeScreen.EventEndHiding += EvShowNotificationDialog;
            }
        }

        _PanelSocialAndroidRoot.SetActive(true);
        _PanelSocialiOSRoot.SetActive(false);

        _AndroidSwitcherGPlus.Value = (IDGameCenterWrapper.singleton.PlatformIsLoggedIn ? 1 : 0);
        _AndroidSwitcherGPlus.PrevValue = _AndroidSwitcherGPlus.Value;

        // 1.0 Already logged in G+ and with internet conection RetrieveFriends; else Show status error
        if (IDGameCenterWrapper.singleton.PlatformIsLoggedIn && SystemManager.IsInternetConnection)
        {
            // The updating status stays until InitSlots calls HideStatus after the friend list
            // arrives.
            _PanelSocialAndroid.Hide();

            ShowStatusUpdating();
        }
        else
        {
            // Not logged in or offline: the login panel shows the global high score, and the
            // status is either the offline error or cleared.
            _PanelSocialAndroid.Show(GlobalGameData.GlobalHiScore);

            // Show error cause we are not logged in and if we dont have internet btns game center/facebook won't appear
            if (!SystemManager.IsInternetConnection)
            {
                ShowError();
            }
            else
            {
                HideStatus();
            }
        }
    }

    /// <summary>
    /// Android
    /// </summary>
    private void InitDialogPlatformSpecific()
    {
        // The switcher is set from the real login state, and PrevValue is matched so the next
        // release does not count as a move.
        _AndroidSwitcherGPlus.Value = (IDGameCenterWrapper.singleton.PlatformIsLoggedIn ? 1 : 0);
        _AndroidSwitcherGPlus.PrevValue = _AndroidSwitcherGPlus.Value;

        // 1.0 Init android buttons
        _PanelSocialAndroid.ResetButtonsParent();

        _PanelSocialAndroid.Hide();

        _PanelSocialAndroid._BtnInvite.SetVisible(false);
    }

    private void InitSlotsPlatformSpecific()
    {
        // 1. Android resets slots
        _PanelSocialAndroid.Hide();

        // 2. Parents
        List<IDScrollableItem> vItem = new List<IDScrollableItem>();
        // Scroll items are the slots in build order followed by the invite button, so the invite
        // button is always last.
        for (int nFriend = 0; nFriend < m_vFriendsSlot.Count; nFriend++)
        {
            vItem.Add(m_vFriendsSlot[nFriend].GetComponent<IDScrollableItem>());
        }

        vItem.Add(_PanelSocialAndroid._BtnInvite.GetComponent<IDScrollableItem>());

        // 1.1 Set text id
        _PanelSocialAndroid._BtnInvite.transform.FindChild("IDId").GetComponent<TextMesh>().text = LocalizationManager.singleton.GetText("ID_IDSERVICE_YOUR_ID") + IDServiceGameCenter.FormatPlayerId(IDServiceGameCenter.singleton.PlayerIdWithChecksum);
        _PanelSocialAndroid._BtnInvite.SetVisible(true);

        // -3. Scroll
        _Scroll.AddRange(vItem.ToArray());
    }

    /// <summary>
    /// Android
    /// </summary>
    private void RefreshButtons()
    {
        _AndroidSwitcherGPlus.Value = (IDGameCenterWrapper.singleton.PlatformIsLoggedIn ? 1 : 0);
        _AndroidSwitcherGPlus.PrevValue = _AndroidSwitcherGPlus.Value;

        _PanelSocialAndroid.RefreshText();
    }

    /// <summary>
    /// Android
    /// </summary>
    private void ShowStatusErrorPlatformSpecific(string strError)
    {
        _PanelSocialAndroid.Hide();
    }

    private void EnabledActivatePushButton(bool bEnable)
    {
        // The iOS button is always off. The Android button and the with-push root follow bEnable,
        // and the without-push root takes the opposite.
        _ActivatePushButton.SetActive(false);
        _ActivatePushButtonAndroid.SetActive(bEnable);

        _PanelButtonsAndroidRootWithPush.SetActive(bEnable);
        _PanelButtonsAndroidRootWithoutPush.SetActive(!bEnable);
    }
}
