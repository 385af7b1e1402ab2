/*
 * Runs a credits screen whose scroll object rises continuously, jumps back to its start once above
 * _MaxPosY, and can be dragged vertically. It also shows a short device hash and the platform
 * player ID. The back button or Escape fades the screen in; when that fade ends, the dialog hides,
 * fades back out and opens DialogOptions.
 */
using System;
using UnityEngine;

public class DialogCredits : TDialog
{
    public GameObject _Scroll;
    public float _ScrollSpeed = 1.0f;
    public float _MaxPosY = 1.0f;
    public TextMesh _UID;
    public TextMesh _GPGS;

    // Private members
    private bool m_bDragEnabled = false;
    private Vector3 m_vInitScrollPos = Vector3.zero;
    private Vector3 m_vPrevTouchPos = Vector3.zero;

    private Transform m_COTransform = null;

    public override void Awake()
    {
        base.Awake();

        m_COTransform = _Scroll.transform;

        // Set the UID with the first 5 characters of the upper cased hash
        if( _UID != null )
        {
            // Takes the hash of the prefixed device identifier and keeps at most five characters,
            // a cap that comes from the identifier's length rather than the hash's, then upper
            // cases it.
            _UID.text = "UID:" + SHA1.Hash( "SF_" + SystemInfo.deviceUniqueIdentifier ).Substring( 0, Mathf.Min( SystemInfo.deviceUniqueIdentifier.Length, 5 ) ).ToUpper();
        }

        if( _GPGS != null )
        {
            // The player ID appears only while logged in; otherwise the label ends after its
            // prefix.
            _GPGS.text = "GPGS: " + (TSingleton<IDGameCenterWrapper>.singleton.PlatformIsLoggedIn ? TSingleton<IDGameCenterWrapper>.singleton.PlayerIdentifier : string.Empty);
        }
    }

    protected override void Start()
    {
        // The start position is read after base.Start; ShowDialog restores it and dragging treats
        // it as the lower bound.
        base.Start();

        // Center the scroll
        m_vInitScrollPos = m_COTransform.position;
        
        // Hide by deault
        HideDialog();

        GamePadSetFocus( GetDialogComponent( "BtnBack" ) );
    }

    private void Update()
    {
        // Moves in world units per second of scaled time, so a timeScale of 0 stops the automatic
        // scroll.
        m_COTransform.position += Vector3.up * _ScrollSpeed * Time.deltaTime;
        // Wraps back to the start rather than clamping.
        if( m_COTransform.position.y > _MaxPosY )
        {
            m_COTransform.position = m_vInitScrollPos;
        }
    }

    protected override void ButtonPressed( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera )
    {
        switch( coDialogComponent.name )
        {
            case "BtnBack":        EvBtnBackPressed();          break;
        }
    }

    public override bool EvMouseButtonDown( int nID, Vector3 vPos, Camera coCamera )
    {
        m_vPrevTouchPos = vPos;
        m_bDragEnabled = true;

        return base.EvMouseButtonDown( nID, vPos, coCamera );
    }

    public override void EvMouseButtonUp( int nID, Vector3 vPos, Camera coCamera )
    {
        m_bDragEnabled = false;

        base.EvMouseButtonUp( nID, vPos, coCamera );
    }

    public override void EvMouseButton( int nID, Vector3 vPos, Camera coCamera )
    {
        if( m_bDragEnabled == true )
        {
            Vector3 vDelta = coCamera.ScreenToWorldPoint( vPos ) - coCamera.ScreenToWorldPoint( m_vPrevTouchPos );
            Vector3 vNewPos = m_COTransform.position + Vector3.up * vDelta.y;
            // Dragging can't go below the start; the upper side isn't clamped here, but the next
            // Update wraps any position above _MaxPosY.
            if( vNewPos.y < m_vInitScrollPos.y )
            {
                vNewPos.y = m_vInitScrollPos.y;
            }
            m_COTransform.position = vNewPos;
            m_vPrevTouchPos = vPos;
        }
    }

    public override void EvKeyESCPressed()
    {
        EvBtnBackPressed();
    }

    private void EvBtnBackPressed()
    {
        // Subscribing before showing the fade ensures the handler is registered when the fade-end
        // event fires.
        FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
        TSingleton<FadeScreen>.singleton.Visible = true;
    }

    public void EvFadeScreenEndShowing()
    {
        // Unsubscribing first means one back press runs this handler only once.
        FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;

        HideDialog();
        TSingleton<FadeScreen>.singleton.Visible = false;
        TSingleton<DialogManager>.singleton.ShowDialog( "DialogOptions" );
    }

    public override void ShowDialog()
    {
        base.ShowDialog();

        m_bDragEnabled = false;
        
        // Each showing restarts from the recorded start position with no drag carried over.
        m_COTransform.position = m_vInitScrollPos;
    }
}
