/*
 * Lays out the cards in a grid at zoom level 0 and lets the player tap or pinch a card to zoom the
 * camera to level 2, where the cards are restacked into a vertical column that the player pans
 * through one page at a time. Gesture handlers only set targets (camera_target, ortho_size_target,
 * pinch_zoom0to1). Update eases the real camera toward those targets each frame and passes the
 * resulting zoom fraction to every card, the arrows and the label. Start must create the grid and
 * the cards before any gesture arrives, because every handler indexes Cards by the page that
 * CardCast returns. The back button returns from zoom 2 to the grid, or at zoom 0 fades out and
 * exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BestiaryLandscape : MonoBehaviour
{
  /// <summary>
  /// The defaults give an 8 by 3 grid of 24 cards, which matches the hard-coded "/24" page label
  /// and the 0 to 23 page clamp, so these must be kept in step.
  /// </summary>
  public int          WidthZoom0                  = 8;
  public int          HeightZoom0                 = 3;
  /// <summary>
  /// Added to every grid position before centering and before the y flip.
  /// </summary>
  public Vector3      _CenterOffsetZoom0          = new Vector3( 0, 0, 0 );
  [Header( "Zoom 0" )]
  public float        DistanceXZoom0;
  public float        DistanceYZoom0;
  [Header( "Zoom 2" )]
  public float        DistanceYZoom2;
  /// <summary>
  /// Subtracted from a card's position to get the camera position that frames that card at zoom 2.
  /// </summary>
  public Vector3      _CenterOffsetZoom2;

  [Header( "Card" )]
  public GameObject   EmptyCardZoom0;
  public GameObject   _SelectorPrefab;
  public GameObject   _SelectorExit;

  /// <summary>
  /// Update maps the camera's size between _OrthoSize0 and _OrthoSize2 to a zoom fraction from 0 to
  /// 1.
  /// </summary>
  public float        _OrthoSize0                 = 10;
  public float        _OrthoSize2                 = 4;
  public float        _ScrollDeltaTime            = 0.300f;
  public Camera       Cam;
  public Camera       FrontCam;

  public GameObject   _BackButton;
  public GameObject   _BackButtonOn;
  public GameObject   _BackButtonOff;
  public ParticleSystem   _BackButtonFx;
  public AudioClip        _BackButtonSfx;
  public AudioClip        _CardFlipSound;

  public GameObject   _Fader;

  public IconAlign    _CardsLabel;
  public IconAlign    _CardsLabelDummy;

  public TextMesh     _CardsNoText;
  public GameObject   _UpArrow;
  public GameObject   _DownArrow;

  private int _zoom2_page;
  /// <summary>
  /// The setter shows the 1-based page, e.g. page 0 reads "01/24" with the down arrow hidden and
  /// page 23 hides the up arrow; a value of -1 from CardCast reads "00/24" with both arrows shown.
  /// </summary>
  private int zoom2_page
  {
    get { return _zoom2_page; }

    set { _zoom2_page = value;
      _CardsNoText.text = ( _zoom2_page + 1 ).ToString( "00" ) + "/24";

      _UpArrow.SetActive( true );
      _DownArrow.SetActive( true );

      if ( zoom2_page == 0 ) {
        _DownArrow.SetActive( false );
      }

      if ( zoom2_page == 23 ) {
        _UpArrow.SetActive( false );
      }
    }
  }

  // Private
  private List<BestiaryCard>  Cards                     = new List<BestiaryCard>();
  /// <summary>
  /// Grid world positions by card index, rebuilt by GenerateZoom0.
  /// </summary>
  private List<Vector3>       PositionsZoom0            = new List<Vector3>();
  /// <summary>
  /// The same grid positions relative to the grid center, used at zoom 2 to recover the center from
  /// one card's position.
  /// </summary>
  private List<Vector3>       PositionsDelta            = new List<Vector3>();

  /// <summary>
  /// The card that zoom 2 is focused on and that a second tap flips.
  /// </summary>
  private BestiaryCard        zoom2_clicked_card;

  private Vector3             camera_target;
  /// <summary>
  /// Camera position that frames the whole grid; returning to zoom 0 aims here.
  /// </summary>
  private Vector3             camera_zero;

  //PINCH
  private bool                pinch_active              = false;
  private bool                pan_active                = false;
  /// <summary>
  /// Pinch zoom fraction: 0 frames the grid and 1 frames one card; UpdateZoom01 blends
  /// cam_start_pos toward cam_pinch_pos by it.
  /// </summary>
  private float               pinch_zoom0to1            = 0.0f;

  private Vector3             cam_start_pos;
  private Vector3             cam_pinch_pos;

  /// <summary>
  /// Where the camera settles if a pinch that started at zoom 0 ends at or past halfway.
  /// </summary>
  private Vector3             cam_target_pos;
  private float               ortho_size_target;

  private TKPinchRecognizer pinch_recognizer;
  private TKPanRecognizer pan_recognizer;
  /// <summary>
  /// True while the pan recognizer is registered, so it is added and removed only once.
  /// </summary>
  bool                    pan_gesture_active          = false;

  private TKTapRecognizer tap_recogniezer;

  /// <summary>
  /// Position of card 0 in the zoom 2 column, the origin for converting camera height into a page.
  /// </summary>
  private Vector3         first_card_position;

  private Color   arrows_color_org;

  /// <summary>
  /// Last zoom fraction pushed to the cards, so they are updated only when it changes.
  /// </summary>
  private float   unit_zoom01_set;

  private int     m_nZoomLevel;

  /// <summary>
  /// Cleared on the first exit press, so the exit runs once.
  /// </summary>
  private bool    exit_button_active                  = true;

  private int ZoomLevel
  {
    get { return m_nZoomLevel;  }
    set
    {
      if ( m_nZoomLevel != value )
      {
       m_nZoomLevel = value;
      }
    }
  }

  private GameObject m_Selector;

  public static event Action<int> EventBestiarySetZoom;

  /// <summary>
  /// Runs as a coroutine so that the card backs can be hidden one frame after the cards are
  /// instantiated.
  /// </summary>
  IEnumerator Start()
  {
    Application.targetFrameRate = 60;

    // The original arrow tint is kept so SetArrowsColor changes only alpha; the arrows start fully
    // transparent.
    arrows_color_org = _UpArrow.renderer.material.GetColor( "_TintColor" );
    SetArrowsColor( 0.0f );
    _CardsNoText.gameObject.SetActive( false );
    _SelectorExit.SetActive( false );

    _Fader.SetActive( true );
    // The fader starts opaque black and fades to transparent over 0.5 seconds, then deactivates
    // itself.
    _Fader.renderer.material.color  = new Color( 0, 0, 0, 1 );
    Go.to( _Fader, 0.5f, new GoTweenConfig()
      .materialColor( new Color( 0, 0, 0, 0 ), "_Color", false )
      .onComplete( f => { _Fader.SetActive( false ); } ) );

    // The camera's scene position becomes the grid center.
    camera_zero = Cam.transform.position;
    cam_start_pos = camera_zero;
    GenerateZoom0( camera_zero );

    for ( int i = 0; i != PositionsZoom0.Count; ++i )
    {
      var go      = (GameObject)Instantiate( EmptyCardZoom0, PositionsZoom0[i], Quaternion.identity );
      // Names get a 1-based suffix, e.g. index 6 becomes " [07]".
      go.name    += " [" + (i + 1).ToString( "00" ) + "]";

      var card    = go.GetComponent<BestiaryCard>();
      card.SetNumber( i + 1 );
      Cards.Add( card );

      // The sprite is cleared so uncollected cards stay blank; only cards with _NumCollected above
      // zero receive data through SetCard, looked up by 1-based number.
      card._Card.sprite    = null;

      var colledted_card   = TSingleton<CardsManager>.singleton.GetCollectedCards( i + 1 );
      if ( colledted_card != null && colledted_card._NumCollected > 0 )
      {
        card.SetCard( colledted_card, false, i + 1 );
      }
    }

    m_Selector   = (GameObject)Instantiate( _SelectorPrefab, Vector3.zero, Quaternion.identity );
    m_Selector.SetActive( false );


    //pinch anyware
    TKPinchRecognizer recognizer    = new TKPinchRecognizer();
    // Pinch and tap stay registered for the scene's lifetime, while the pan recognizer is only
    // created here and is registered by EnablePan on entering zoom 2.
    recognizer.gestureRecognizedEvent   += PinchInputBegin;
    recognizer.gestureCompleteEvent     += PinchInputFinish;
    TouchKit.addGestureRecognizer( recognizer );
    pinch_recognizer                    = recognizer;

    pan_recognizer                      = new TKPanRecognizer();
    pan_recognizer.gestureRecognizedEvent   += PanInputBegin;
    pan_recognizer.gestureCompleteEvent     += PanInputFinish;

    tap_recogniezer   = new TKTapRecognizer( 0.9f, 5.0f );
    tap_recogniezer.gestureRecognizedEvent  += TapInputBegin;
    TouchKit.addGestureRecognizer( tap_recogniezer );

    // The targets start at the current camera and at the zoom 0 size, so the first Update does not
    // move the camera.
    camera_target   = Cam.transform.position;
    ortho_size_target = _OrthoSize0;

    //hack
    yield return null;
    // After one frame, each card's _Rewers object is switched off.
    for ( int i = 0; i != Cards.Count; ++i ) {
      Cards[i]._Rewers.SetActive( false );
    }

    if ( GoogleAnalytics.instance != null )
      GoogleAnalytics.instance.LogScreen( "Bestiary" );
  }

  /// <summary>
  /// Pan is removed only if it is registered, which mirrors EnablePan and DisablePan.
  /// </summary>
  void OnDestroy()
  {
    TouchKit.removeGestureRecognizer( pinch_recognizer );
    TouchKit.removeGestureRecognizer( tap_recogniezer );
    if ( pan_gesture_active )
    {
      TouchKit.removeGestureRecognizer( pan_recognizer );
    }
  }

  /// <summary>
  /// Fills the grid row by row, so index = j * WidthZoom0 + i, centered on center. For example,
  /// with width 8, DistanceXZoom0 2 and no _CenterOffsetZoom0, the offset x is 7 * 2 * 0.5 = 7, so
  /// column 0 sits 7 left of center and column 7 sits 7 right.
  /// </summary>
  void GenerateZoom0( Vector3 center )
  {
    // Cards lie on z = 0 whatever the camera's depth.
    center.z            = 0;

    Vector3 offset      = new Vector3( ( WidthZoom0 - 1 ) * DistanceXZoom0, ( HeightZoom0 - 1 ) * DistanceYZoom0, 0 ) * 0.5f;

    PositionsZoom0.Clear();
    PositionsDelta.Clear();

    for ( int j = 0; j != HeightZoom0; ++j )
    {
      for ( int i = 0; i != WidthZoom0; ++i )
      {
        Vector3 position    = new Vector3( i * DistanceXZoom0, j * DistanceYZoom0, 0 );
                position   += _CenterOffsetZoom0;

                position   -= offset;
                // The y value is negated after centering, so a positive DistanceYZoom0 puts later
                // rows lower.
                position.y  = -position.y;

        PositionsZoom0.Add( center + position );
        PositionsDelta.Add( position );
      }
    }
  }

  private BoxCollider2D CreateZoom0Button( Vector3 position, int index )
  {
    var go            = new GameObject( "Zoom 0 button " + index );
    var collider      = go.AddComponent<BoxCollider2D>();
    go.transform.position       = position;

    // The collider spans three column spacings by two row spacings.
    collider.size     = new Vector2( DistanceXZoom0 * 3, DistanceYZoom0 * 2 );

    return collider;
  }
  /// <summary>
  /// At zoom 0, a tap on a card zooms straight to it; at zoom 2, a tap on the focused card flips
  /// it. Taps are ignored while a pinch has moved the zoom fraction above 0.01.
  /// </summary>
  private void TapInputBegin( TKTapRecognizer rec )
  {

    if ( ZoomLevel == 0 )
    {
      if ( pinch_zoom0to1 > 0.01f )
      {
        return;
      }

      // A null recognizer skips the hit test and reuses the current zoom2_page.
      if ( rec != null )
      {
        var touch_pos           = Cam.ScreenToWorldPoint( rec.touchLocation() );
        // The result is -1 when no card center lies within 1.5 units.
        zoom2_page              = CardCast( touch_pos );
      }

      if ( zoom2_page != -1 )
      {
        zoom2_clicked_card      = Cards[zoom2_page];
      }
      else
      {
        zoom2_clicked_card      = null;
      }

      if ( zoom2_page == -1 )
      {
        return;
      }

      cam_start_pos             = camera_zero;
      cam_pinch_pos             = Cards[zoom2_page].transform.position - _CenterOffsetZoom2;
      // The camera sits at z = -5 at zoom 2.
      cam_pinch_pos.z           = -5;
      //hack
      cam_target_pos            = Cards[zoom2_page].transform.position - _CenterOffsetZoom2;
      cam_target_pos.z          = -5;

      camera_target             = cam_target_pos;
      ortho_size_target         = _OrthoSize2;
      ZoomLevel                 = 2;

      // Marks the zoom as fully in, so a later pinch at zoom 2 starts its fraction from 1.
      pinch_zoom0to1            = 1;
      // Registers pan and restacks the cards into a column around zoom2_clicked_card.
      EnablePan();
      return;
    }

    if ( ZoomLevel == 2 && rec != null )
    {
      var touch_pos     = Cam.ScreenToWorldPoint( rec.touchLocation() );
      int touch_page    = CardCast( touch_pos );

      // The flip only happens when the tap lands on the focused page; the return value of Flip
      // decides whether the sound plays.
      if ( zoom2_page == touch_page && zoom2_clicked_card != null && zoom2_clicked_card.Flip() )
      {
        AudioSource.PlayClipAtPoint( _CardFlipSound, Vector3.zero, GameSettings.SfxVolume );
      }
    }
  }

  /// <summary>
  /// The first callback of a gesture picks the card and the blend endpoints; later callbacks add
  /// deltaScale / Screen.width times a gain to the fraction. For example, a deltaScale of 1 on a
  /// 1000-pixel-wide screen adds 0.55 at zoom 0 and 0.85 at zoom 2.
  /// </summary>
  private void PinchInputBegin( TKPinchRecognizer rec )
    {
    if ( ZoomLevel == 0 ) {
      if ( pinch_active == false )
      {
        pinch_active            = true;
        var touch_pos           = Cam.ScreenToWorldPoint( rec.touchLocation() );
        zoom2_page              = CardCast( touch_pos );

        if ( zoom2_page != -1 )
        {
          zoom2_clicked_card      = Cards[zoom2_page];
        }
        else
        {
          zoom2_clicked_card      = null;
          // Resetting pinch_active makes the next callback retry the card pick instead of
          // blending.
          pinch_active            = false;
          return;
        }
        
        cam_start_pos           = camera_zero;
        cam_pinch_pos           = Cards[zoom2_page].transform.position - _CenterOffsetZoom2;
        cam_pinch_pos.z         = -5;
        //hack
        cam_target_pos          = Cards[zoom2_page].transform.position - _CenterOffsetZoom2;
        cam_target_pos.z        = -5;
      }
      else 
      {
        float delta = rec.deltaScale / Screen.width;
               
        pinch_zoom0to1 = Mathf.Clamp01( pinch_zoom0to1 + delta * 550f );
        UpdateZoom01();
      }
    }

    if ( ZoomLevel == 2 )
    {
      if ( pinch_active == false )
      {
        pinch_active            = true;

        // At zoom 2, the card under the camera center is picked, not the card under the fingers.
        var touch_pos           = Cam.transform.position;
        zoom2_page              = CardCast( touch_pos );

        if ( zoom2_page != -1 )
        {
          zoom2_clicked_card      = Cards[zoom2_page];
        }
        else
        {
          zoom2_clicked_card      = null;
          return;
        }
        
        // The grid center is recovered as the card's current position minus its grid offset, so
        // when DisablePan rebuilds the grid around camera_zero, the focused card's grid slot is
        // where it is now.
        camera_zero             = Cards[zoom2_page].transform.position - PositionsDelta[zoom2_page];
        camera_zero.z           = -5;
        //hack
        cam_start_pos           = camera_zero;
        cam_pinch_pos           = zoom2_clicked_card.transform.position;
        //hack
        cam_pinch_pos.z         = -5;
        cam_pinch_pos          -= _CenterOffsetZoom2;
      }
      else 
      {
        float delta = rec.deltaScale / Screen.width;
               
        // The fraction starts at 1 here, so pinching inward lowers it toward the grid.
        pinch_zoom0to1 = Mathf.Clamp01( pinch_zoom0to1 + delta * 850f );
        UpdateZoom01();
      }
    }
  }

  /// <summary>
  /// The first callback only arms the pan. Later callbacks move the camera target opposite to the
  /// finger's vertical motion and ignore steps under 0.01 of the screen width; for example, 100
  /// pixels upward on a 1000-pixel-wide screen lowers the target by 0.6.
  /// </summary>
  private void PanInputBegin( TKPanRecognizer rec )
  {
    if ( pan_active == false )
    {
      pan_active                    = true;
    }
    else 
    {
      float delta     = rec.deltaTranslation.y / Screen.width;
      
      if ( Mathf.Abs( delta ) > 0.01f )
      {
        camera_target += -Vector3.up * ( delta * 6 );
      }
    }
  }

  /// <summary>
  /// Snaps to the nearest page, e.g. first card y 0, DistanceYZoom2 3 and target y 7 give 2.33,
  /// which rounds to page 2 at y 6.
  /// </summary>
  private void PanInputFinish( TKPanRecognizer rec = null )
  {
    pan_active          = false;

    zoom2_page          = Zoom2CurrentPage();
    camera_target.y     = first_card_position.y + zoom2_page * DistanceYZoom2;

    if ( zoom2_page != -1 )
    {
      zoom2_clicked_card      = Cards[zoom2_page];
      // Kept up to date for PinchInputFinish, which aims the camera here.
      cam_target_pos          = Cards[zoom2_page].transform.position;
      //hack
      cam_target_pos.z        = -5;
    } else {
      zoom2_clicked_card      = null;
    }
  }

  private void EnablePan()
  {
    // The guard makes repeated calls harmless; the cards are moved before the page counter is
    // shown.
    if ( pan_gesture_active == false )
    {
      TouchKit.addGestureRecognizer( pan_recognizer );
      pan_gesture_active = true;
      MoveToZoom2( zoom2_clicked_card );
      _CardsNoText.gameObject.SetActive( true );
    }
  }

  private void DisablePan()
  {

    if ( pan_gesture_active )
    {
      TouchKit.removeGestureRecognizer( pan_recognizer );
      pan_gesture_active      = false;
      // Rebuilds the grid around camera_zero, which a pinch at zoom 2 may have moved.
      MoveToZoom0( zoom2_clicked_card );
      _CardsNoText.gameObject.SetActive( false );
    }

  }

  //hack?
  private void PinchInputFinish( TKPinchRecognizer rec )
  {
    pinch_active = false;

    if ( ZoomLevel == 0 )
    {
      if ( pinch_zoom0to1 >= 0.5f )
      {
        //ok jest
        camera_target         = cam_target_pos;
        ortho_size_target     = _OrthoSize2;
        ZoomLevel = 2;
        pinch_zoom0to1        = 1;
        EnablePan();
        return;
      }
      else
      {
        // Falls back to the grid framing chosen at the start of the pinch.
        camera_target         = cam_start_pos;
        ortho_size_target     = _OrthoSize0;
        ZoomLevel = 0;
        pinch_zoom0to1        = 0;
        DisablePan();
        return;
      }
    }
    //hack
    if ( ZoomLevel == 2 )
    {
      if ( pinch_zoom0to1 > 0.5f && zoom2_page != -1 )
      {
        //ok jest
        camera_target           = Cards[zoom2_page].transform.position;
        camera_target          -= _CenterOffsetZoom2;
        camera_target.z         = -5;
        ortho_size_target       = _OrthoSize2;
        ZoomLevel = 2;
        pinch_zoom0to1        = 1;

        EnablePan();
      }
      else
      {
        camera_target         = cam_start_pos;
        ortho_size_target     = _OrthoSize0;
        ZoomLevel = 0;
        pinch_zoom0to1        = 0;
        
        DisablePan();
      }
    }
  }

  /// <summary>
  /// For example, a fraction of 0.5 with the default sizes gives an orthographic size of 7 and a
  /// camera halfway between the endpoints.
  /// </summary>
  private void UpdateZoom01()
  {
    var cam = Vector3.Lerp( cam_start_pos, cam_pinch_pos, pinch_zoom0to1 );
    ortho_size_target   = Mathf.Lerp( _OrthoSize0, _OrthoSize2, pinch_zoom0to1 );
    camera_target       = cam;
  }

  /// <summary>
  /// Replaces only alpha on both arrow materials, keeping the original tint.
  /// </summary>
  private void SetArrowsColor( float alpha )
  {
    var m_arrows_color_org    = arrows_color_org;
    m_arrows_color_org.a      = alpha;
    _UpArrow.renderer.material.SetColor( "_TintColor", m_arrows_color_org );
    _DownArrow.renderer.material.SetColor( "_TintColor", m_arrows_color_org );
  }

  /// <summary>
  /// Each frame closes 25% of the remaining distance, so after 10 frames about 0.75^10, or 6%, is
  /// left.
  /// </summary>
  void Update()
  {
    //hack + lerp
    Cam.transform.position          = Vector3.Lerp( Cam.transform.position, camera_target, 0.25f );
    Cam.orthographicSize            = Mathf.Lerp( Cam.orthographicSize, ortho_size_target, 0.25f );

    // With the default sizes of 10 and 4, a size of 7 gives 0.5, 10 gives 0 and 4 gives 1.
    float unit_zoom01           = Mathf.InverseLerp( _OrthoSize0, _OrthoSize2, Cam.orthographicSize );
    
    //hack
    if( !Mathf.Approximately( unit_zoom01_set, unit_zoom01 ) )
    {
      unit_zoom01_set           = unit_zoom01;
      
      for ( int i = 0; i != Cards.Count; ++i )
      {
        Cards[i].MasterSize     = unit_zoom01;
      }

      // The arrows fade in only over the last 20% of zoom, e.g. a fraction of 0.9 gives alpha 0.5.
      SetArrowsColor( Mathf.InverseLerp( 0.8f, 1, unit_zoom01) );
      // The label's horizontal offset slides from 0.11 to 0.26 as zoom goes from 0 to 1.
      _CardsLabel._ParentDelta.x  = Mathf.Lerp( 0.11f, 0.26f, unit_zoom01 );
      _CardsLabel.UpdateLepy( _CardsLabel._GUICamera );
    }

    // The back button is hit-tested by a raycast from FrontCam on mouse-down, separately from the
    // TouchKit gestures.
    RaycastHit  hit;
    //hack
    
    if ( Input.GetMouseButtonDown( 0 ) && _BackButton.collider.Raycast( FrontCam.ScreenPointToRay( Input.mousePosition ), out hit, 1000 ) )
    {
      // Exit is called by name 0.2 seconds later, which gives time for the press feedback.
      if ( ZoomLevel == 0 && exit_button_active )
      {
        exit_button_active = false;
        PushButton();
        Invoke( "Exit", 0.2f );
      }

      // Takes the same steps as a pinch that ends below halfway.
      if ( ZoomLevel == 2 )
      {
          PushButton();
          camera_target = cam_start_pos;
          ortho_size_target     = _OrthoSize0;
          ZoomLevel = 0;
          pinch_zoom0to1 = 0;
          DisablePan();
      }
    }

    // Any release restores the unpressed button, wherever the pointer is.
    if ( Input.GetMouseButtonUp( 0 ) )
    {
      _BackButtonOff.SetActive( true );
      _BackButtonOn.SetActive( false );
    }
  }

  private void PushButton()
  {
    _BackButtonOff.SetActive( false );
    _BackButtonOn.SetActive( true );
    _BackButtonFx.Emit(1);
    AudioSource.PlayClipAtPoint( _BackButtonSfx, Vector3.zero, GameSettings.SfxVolume );
  }


  private void MoveToZoom0( BestiaryCard focused_card )
  {
    // Rebuilding first means a grid center moved at zoom 2 takes effect before the cards move.
    GenerateZoom0( camera_zero );

    for ( int i = 0; i != Cards.Count; ++i )
    {
      Cards[i].Move( PositionsZoom0[ i ], true );
    }

    ZoomLevel   = 0;
  }

  /// <summary>
  /// Stacks all cards in a column through the focused card. For example, with focused index 5 and
  /// DistanceYZoom2 3, card 0 goes 15 below it and card 23 goes 54 above it. A null card leaves
  /// everything unchanged.
  /// </summary>
  private void MoveToZoom2( BestiaryCard focused_card )
  {
    if ( focused_card == null )
    {
      return;
    }

    int focused_index = Cards.IndexOf( focused_card );
         // Assigning through the property also updates the counter and the arrows.
         zoom2_page  = focused_index;
    Vector3 clicked = focused_card.transform.position;
    first_card_position = clicked + Vector3.up * ( -focused_index * DistanceYZoom2 );

    for ( int i = 0; i != Cards.Count; ++i )
    {
      int delta         = i - focused_index;
      Cards[i].Move( clicked + Vector3.up * ( delta * DistanceYZoom2 ), true );
    }
    ZoomLevel = 2;
  }

  /// <summary>
  /// Returns the nearest card center in the xy plane, keeping the lower index on ties, or -1 if
  /// that card is farther than 1.5 units; an empty list also gives -1.
  /// </summary>
  private int CardCast( Vector3 touch_pos )
  {
    touch_pos.z       = 0;

    float distance    = 10000;
    int index_min     = 0;

    for ( int i = 0; i != Cards.Count; ++i )
    {
      float card_distance = Vector3.Distance( Cards[i].transform.position, touch_pos );
      if ( card_distance < distance )
      {
        distance          = card_distance;
        index_min         = i;
      }
    }

    if ( distance > 1.5f )
    {
      return -1;
    }

    return index_min;
  }

  private int Zoom2CurrentPage()
  {
    // Converts camera height into a page index measured from card 0, clamped to 0 to 23.
    var page    = ( camera_target.y - first_card_position.y ) / DistanceYZoom2;
    var new_page    = Mathf.Clamp( Mathf.RoundToInt( page ), 0, 23 );
    return new_page;
  }
  private void Exit()
  {
    // Input is disabled before the fade; the preference is set and the loading screen shown only
    // once the fader is fully black after 0.5 seconds.
    GameInput.IsActive            = false;

    _Fader.SetActive( true );
    _Fader.renderer.material.color  = new Color( 0, 0, 0, 0 );
    Go.to( _Fader, 0.5f, new GoTweenConfig()
    .materialColor( new Color( 0, 0, 0, 1 ), "_Color", false ).onComplete( f => {
      PlayerPrefsWrapper.SetInt("ShowStageSelector", 1);
      TSingleton<LevelLoadingScreen>.singleton.Visible = true;
    } ));
  }

  /// <summary>
  /// Calls are removed at compile time, argument building included, unless ENABLE_LOGS is defined.
  /// </summary>
  [System.Diagnostics.Conditional( "ENABLE_LOGS" )]
  static void Log( string log )
  {
    Debug.Log( "Bestiary: " + log );
  }
}
