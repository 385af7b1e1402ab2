/*
 * Declares the inspector references, limits and two static events for this dialog, and hides the
 * dialog as soon as the base Start has run.
 */
using UnityEngine;
using System;

public class DialogGameCenter : TDialog 
{
    [Header("DialogGameCenter")]
	public GameObject   _FriendPrefab;
	public GameObject   _InviteFriendPrefab;
	public Transform    _AllItems;
    public DialogCOScrollerOpt _Scroll;
    public int _NumStarsForLogInToFB = 250;
    public Color _PlayerNameColor;
    public TButton      _LoginToFbFirstTime_iOS;
    public TButton      _LoginToFb_iOS;
    public GameObject   _LoggingToFb_iOS;
    public TButton      _LoginOutFb_iOS;
    public GameObject   _LoggingToFb;
    public TButton      _LoginOutFb;
    public GameObject   _LoggingToGoogle;
    public TButton      _LoginOutGoogle;
    public GameObject   _ActivatePushButton;
    public GameObject   _ActivatePushButtonAndroid;
    public GameObject   _GCButtons;
    public GameObject   _GCButtonsAndroid;
    public TextMesh     _TextLogToFBFirstTime;
    public Transform    _ScrollBar;
    public float        _ScrollBarScaleYGCNotActive = 110.87f;
    public float        _PosYItemsGCNotActive;
    public float        _HeightItemsGCNotActive;
    public int          _MaxNumFriendsToInvite = 5;
    public int          _MaxNumFriendsToShow = 10;
    public TButton      _BtnBack;
    public TextMesh     _DialogStatus;
    public DialogAnimInOutNormalized _PushInfoPopup;
    public DialogSocials _DialogSocial;
    public GameObject   _TopLine;

    /// <summary>
    /// Static events let listeners subscribe without a reference to the dialog instance, and a
    /// subscriber stays reachable until it unsubscribes.
    /// </summary>
    public static event Action EventBtnLoginToFbPressed;
    public static event Action EventBtnLoginToGCPressed;

    private enum FBLoginState { Login, Logging, Logout }

    protected override void Start()
    {
        base.Start();

        // Called after base.Start so the base setup is complete before the dialog is hidden.
        HideDialog();
    }
}
