/*
 * Queries the permissions currently granted to the session and passes the list to the success
 * listener, or reports an error code. Start checks login and connectivity first, so those failures
 * are reported without contacting the server. The server query then answers in
 * EvRetrievePermissionsCompleted, which completes the action on every outcome.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

/// <summary>
/// Monopoly Class IDFBActionRetrievePermissions.
/// </summary>
public class IDFBActionRetrievePermissions : IDFBAction
{
    public event Action<List<string>> EventSuccess;
    public event Action<IDFBError.EErrorCode> EventFailed;
    
    /**
     *  Function IDFBActionRetrievePermissions
     *  Create a new Instance of IDFBActionRetrievePermissions.
     *  \n
     *
     */
    public IDFBActionRetrievePermissions(Action<IDFBAction> eventCompleted, Action<List<string>> eventSuccess, Action<IDFBError.EErrorCode> eventFailed)
        : base(eventCompleted)
    {
        EventSuccess += eventSuccess;
        EventFailed += eventFailed;
    }
    
    /**
     *  Function RetrievePermissions
     *  Retrieve all Permissions.
     *  \n
     *
     */
    private void RetrievePermissions()
    {
        Facebook.instance.getSessionPermissionsOnServer(EvRetrievePermissionsCompleted);
    }
    
    /**
     *  Function EvRetrievePermissionsCompleted
     *  Handle callback retrieve permissions.
     *  \n
     *  strError     (string)If there were a error returns a string with the error message.
     *  vPermissions (List<string>)Return all active permissions
     *  
     */
    private void EvRetrievePermissionsCompleted(string strError, List<string> vPermissions)
    {
        // Success depends on the error text alone, and the permission list is passed on exactly as
        // received.
        if (string.IsNullOrEmpty(strError))
        {
            if (EventSuccess != null)
            {
                EventSuccess(vPermissions);
            }
        }
        else if (EventFailed != null)
        {
            // Any server error becomes UNKNOWN. Unlike the friend actions, login and connection
            // are not checked again here.
            EventFailed(IDFBError.EErrorCode.UNKNOWN);
        }

        // Reached on both branches, so the action finishes once the callback arrives.
        EvCompleted();
    }

    /**
     *  Function Dispose.
     *  Dispose all IDFBAction variables. By default is called by class IDFBActionManager.
     *  \n
     *
     */
    public override void Dispose()
    {
        EventSuccess = null;
        EventFailed = null;
        base.Dispose();
    }
    
    /**
     *  Function Start.
     *  Start invoke Action to request iOS plugin.
     *  \n
     *
     */
    public override void Start()
    {
        base.Start();
        if (IDFacebookWrapper.singleton.IsLoggedIn)
        {
            if (SystemManager.IsInternetConnection)
            {
                RetrievePermissions();
            }
            else
            {
                if (EventFailed != null)
                {
                    EventFailed(IDFBError.EErrorCode.NO_INTERNET_CONNECTION);
                }
                EvCompleted();
            }
        }
        else
        {
            if (EventFailed != null)
            {
                EventFailed(IDFBError.EErrorCode.NOT_LOGGED_IN);
            }
            EvCompleted();
        }
    }
}
