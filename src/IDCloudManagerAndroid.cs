/*
 * Ties cloud syncing to a platform login: the cloud is marked available only after login and
 * unavailable again after logout. Pause and quit do not sync; instead, pushes are triggered by the
 * upgrade shop, stage select, stage summary and equip ship dialogs. A pending flag carries an
 * enable request across a login attempt, and a stored preference decides whether login alone
 * enables syncing. Consumption drains the buffer up to twice and notifies listeners when anything
 * was applied.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IDCloudManagerAndroid: IDCloudManager {

	/// <summary>
	/// Set when EnableCloud has to log in first; cleared when login succeeds or fails.
	/// </summary>
	private			bool	m_bEnableCloudAfterLogIn;
	#region Constructor / Destructor
	#endregion

	#region Runtime

	/**
	 * Awake
	 **/
	protected override void Awake() {
		
		base.Awake();
		
		if( singleton == this ) {
			// Subscriptions are made only on the singleton and removed in OnDestroy. Removal uses
			// new delegates, which compare equal to the added ones by target and method.
			IDGameCenterWrapper.EventPlatformLogOutCompleted +=	new Action(EvLoggedOut);

			DialogUpgradeShop.EventEndHidingToStage +=			new Action(EvSendCloud);
			DialogUpgradeShop.EventBtnIAPPressed +=				new Action(EvSendCloud);

			DialogSelectStage.EventEndInitializing +=			new Action<DialogSelectStage>(EvDialogSelectStageEndInitializing);

			DialogStageSummary.EventEndHiding +=				new Action(EvSendCloud);

			DialogEquipShip.EventDialogIsVisible +=				new Action(EvSendCloud);

			IDGameCenterWrapper.EventPlatformLogInSuccess +=	new Action(EvPlayerAuthenticated);
			IDGameCenterWrapper.EventPlatformLogInFailed +=		new Action<string>(EvPlayerAuthenticatedFailed);

			IDCloudWrapper.EventNewDataFromCloud +=		new Action(EvNewDataFromCloud);
		}
	}

	/// <summary>
	/// Covers a player already logged in when this object starts: the cloud is marked available and
	/// a load is requested immediately.
	/// </summary>
	private void Start()
	{
		if (TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn)
		{
			IDCloudWrapper.CloudAvailable = true;
			IDCloudWrapper.Load();
		}
	}

	/**
	 * OnDestroy
	 **/
	protected override void OnDestroy() {

		if( singleton == this ) {
			IDGameCenterWrapper.EventPlatformLogInSuccess -=	new Action(EvPlayerAuthenticated);
			IDGameCenterWrapper.EventPlatformLogInFailed -=		new Action<string>(EvPlayerAuthenticatedFailed);
			IDGameCenterWrapper.EventPlatformLogOutCompleted -=	new Action(EvLoggedOut);

			DialogUpgradeShop.EventEndHidingToStage -=			new Action(EvSendCloud);
			DialogUpgradeShop.EventBtnIAPPressed -=				new Action(EvSendCloud);

			DialogSelectStage.EventEndInitializing -=			new Action<DialogSelectStage>(EvDialogSelectStageEndInitializing);

			DialogStageSummary.EventEndHiding -=				new Action(EvSendCloud);

			DialogEquipShip.EventDialogIsVisible -=				new Action(EvSendCloud);

			IDCloudWrapper.EventNewDataFromCloud -=		new Action(EvNewDataFromCloud);
		}
		
		base.OnDestroy();
	}

	private void EvDialogSelectStageEndInitializing(DialogSelectStage coDialog)
	{
		SendDataToCloud();
	}

	private void EvSendCloud()
	{
		SendDataToCloud();
	}

    /// <summary>
    /// The empty override stops the base class from pushing on pause or reloading on resume.
    /// </summary>
    protected override void OnApplicationPause(bool bPause)
    {
    }

    /// <summary>
    /// The empty override also removes the push on quit, so dialog events drive every push.
    /// </summary>
    protected override void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Unlike the base, enabling while logged in does not request a load. When logged out, it
    /// records the request and starts a login, and EvPlayerAuthenticated finishes enabling.
    /// </summary>
    public override void EnableCloud()
    {
        if (TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn)
        {
            IDCloudWrapper.CloudEnabled = true;
            FireEventCloudEnabled();
        }
        else
        {
            m_bEnableCloudAfterLogIn = true;
            TSingleton<IDGameCenterWrapper>.singleton.PlatformLogIn();
        }
    }

	/// <summary>
	/// Drains the buffer a second time so data arriving while the first batch was applied is
	/// handled in the same call. The consumed event fires only if at least one non-null batch was
	/// returned.
	/// </summary>
	public override void ConsumeCloudData()
	{
		if( IDCloudWrapper.HasDataFromCloud == true )
        {
            bool bAnyDataConsumed = false;
            Dictionary<string, object> vConsumedDataFromCloud = null;
			IDCloudWrapper.ConsumeCloudData(out vConsumedDataFromCloud);
            if (vConsumedDataFromCloud != null)
            {
                foreach (KeyValuePair<string, object> pair in vConsumedDataFromCloud)
                {
                    HandleDecryptedKey(pair.Key, (string)pair.Value);
                }
                bAnyDataConsumed = true;
            }

            // check if there is data on the buffer ( new data came in )
            if (IDCloudWrapper.HasDataFromCloud == true)
            {
                vConsumedDataFromCloud = null;
                IDCloudWrapper.ConsumeCloudData(out vConsumedDataFromCloud);
                if (vConsumedDataFromCloud != null)
                {
                    foreach (KeyValuePair<string, object> pair in vConsumedDataFromCloud)
                    {
                        HandleDecryptedKey(pair.Key, (string)pair.Value);
                    }
                    bAnyDataConsumed = true;
                }
            }

            if (bAnyDataConsumed == true)
            {
                FireEventConsumedDataCloud();
            }
		}
	}

	/// <summary>
	/// Login makes the cloud available. Syncing is enabled if a request was pending or if
	/// BtnCloudPressed is 0, which is also its default. Otherwise only a load is requested.
	/// </summary>
	private void EvPlayerAuthenticated()
	{
        IDCloudWrapper.CloudAvailable = true;
        if (m_bEnableCloudAfterLogIn == true || PlayerPrefs.GetInt("BtnCloudPressed", 0) == 0)
        {
            IDCloudWrapper.CloudEnabled = true;
            FireEventCloudEnabled();
            m_bEnableCloudAfterLogIn = false;
        }
        else
        {
            IDCloudWrapper.Load();
        }
	}

	private void EvPlayerAuthenticatedFailed(string strError)
	{
        m_bEnableCloudAfterLogIn = false;
	}

	/// <summary>
	/// Resetting BtnCloudPressed to 0 when the cloud was on lets the next login re-enable syncing
	/// automatically. Syncing is then disabled and the cloud marked unavailable.
	/// </summary>
	private void EvLoggedOut()
	{
		if (IDCloudWrapper.CloudEnabled == true)
		{
            PlayerPrefs.SetInt("BtnCloudPressed", 0);
		}

		DisableCloud();
        IDCloudWrapper.CloudAvailable = false;
	}
	#endregion
}
