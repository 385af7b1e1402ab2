/*
 * Runs a card-collection viewer with two camera states: a grid of every card slot (level 0) and a
 * close-up row of cards the player swipes through (level 2). Start lays out and fills the cards.
 * Tap, pinch and pan callbacks then set camera_target and ortho_size_target rather than moving the
 * camera, and Update eases the camera toward them each frame and feeds the pinch progress to every
 * card. EnablePan and DisablePan switch the card layout between grid and row, and pan input is
 * registered only while zoomed in. The back button or Escape leaves the close-up, or from the grid
 * fades out and exits.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Bestiary : MonoBehaviour {
	
	
	
    /// <summary>
    /// Grid size in cards; Start creates one card per slot, so 8 by 3 gives 24 cards numbered 1 to
    /// 24.
    /// </summary>
    public int       WidthZoom0	     = 8;
	public int       HeightZoom0	     = 3;
	[Header("Zoom 0")]
	public float     DistanceXZoom0;
	public float     DistanceYZoom0;
	/// <summary>
	/// Orthographic size for the grid view, before Zoom0Fov scales it by
	/// ResizeViewport.HeightMultiplier.
	/// </summary>
	public float     _Zoom0Fov       = 10.4f;
	
	[Header("Card")]
	public GameObject EmptyCardZoom0;
	public GameObject _SelectorPrefab;
	public GameObject _SelectorExit;
	public Camera     Cam;
	public Camera FrontCam;
	
	public GameObject       _BackButton;
	public GameObject       _BackButtonOn;
	public GameObject       _BackButtonOff;
	public ParticleSystem   _BackButtonFx;	
	public AudioClip        _BackButtonSfx;
	public AudioClip        _CardFlipSound;
	
	public GameObject   _Fader;
	
	public float _ScrollDeltaTime	    = 0.3f;
	
	/// <summary>
	/// Index of the card in focus, or -1 when a touch hit no card.
	/// </summary>
	int		zoom2_page = 0;
	BestiaryCard zoom2_clicked_card;
	Vector3 camera_target;
	Vector3 camera_zero;
	bool	pinch_active;
	bool	pan_active;
	/// <summary>
	/// Zoom progress from 0 (grid) to 1 (close-up); pinches move it continuously, gesture ends snap
	/// it to 0 or 1, and Update copies it into each card's MasterSize.
	/// </summary>
	float   pinch_zoom0to1	    = 0.0f;
	
	/// <summary>
	/// Camera endpoints for a pinch: UpdateZoom01 interpolates from cam_start_pos to cam_pinch_pos,
	/// and cam_target_pos is where a completed zoom-in settles.
	/// </summary>
	Vector3 cam_start_pos;
	Vector3 cam_pinch_pos;
	Vector3 cam_target_pos;
	float	ortho_size_target;
	
	TKPinchRecognizer gesture_pinch;
	TKPanRecognizer pan_recognizer;
	/// <summary>
	/// True while pan_recognizer is registered with TouchKit; guards EnablePan, DisablePan and
	/// OnDestroy against adding or removing it twice.
	/// </summary>
	bool			pan_gesture_active = false;
	
	TKTapRecognizer tap_recogniezer;
	
	List<BestiaryCard>      Cards		    = new List<BestiaryCard>();
	List<Vector3>           PositionsZoom0  = new List<Vector3>();
	List<Vector3>           PositionsDelta  = new List<Vector3>();
	/// <summary>
	/// Where the card at index 0 sits in the zoomed-in row; page snapping measures camera_target.x
	/// from it.
	/// </summary>
	Vector3					first_card_position;
	
	// Zoom level
	// 0 - look at all cards
	// 1 - activate one card
	// 2 - card zoom
	public static event Action<int> EventBestiarySetZoom;
	
	int m_nZoomLevel = 0;
	int ZoomLevel
	{
		get{return m_nZoomLevel;}
		set{
			if( m_nZoomLevel != value )
			{	
				m_nZoomLevel = value;
			}
		}
	}
	
	GameObject m_Selector;

	float Zoom0Fov { get { return _Zoom0Fov * ResizeViewport.HeightMultiplier; } }

    /// <summary>
    /// Runs as a coroutine so that hiding every card back can wait until after the yield, one frame
    /// later.
    /// </summary>
    IEnumerator Start()
    {
		Application.targetFrameRate = 60;

		_SelectorExit.SetActive( false );

		// Fades a full-screen black overlay to transparent over half a second, then deactivates
		// it.
		_Fader.SetActive( true );
		_Fader.renderer.material.color = new Color( 0.0f, 0.0f, 0.0f, 1.0f );
		GoTweenConfig tween_fader = new GoTweenConfig();
		tween_fader.materialColor( new Color( 0.0f, 0.0f, 0.0f, 0.0f ), "_Color", false );
		tween_fader.onComplete( ( f ) => 
		{ 
			_Fader.SetActive( false ); 
		} );
		
		Go.to( _Fader, 0.5f, tween_fader );

    	// camera_zero is the grid centre; cards are placed around it, and returns to the grid
    	// bring the camera back here.
    	camera_zero = Cam.transform.position;
		cam_start_pos = camera_zero;
		GenerateZoom0( camera_zero );

        for (int i=0; i!=PositionsZoom0.Count; ++i)
        {
            GameObject go = (GameObject)Instantiate(EmptyCardZoom0, PositionsZoom0[i], Quaternion.identity);
            go.name = go.name + " [" + (i + 1).ToString("00") + "]";

            BestiaryCard card = go.GetComponent<BestiaryCard>();
            card.SetNumber(i + 1);
            Cards.Add(card);

            card._Card.sprite = null;
            // Slots are 1-based; a slot with nothing collected keeps an empty card that cannot be
            // flipped.
            CardsManager.CardData colledted_card = TSingleton<CardsManager>.singleton.GetCollectedCards((i + 1)); 
            if(colledted_card != null && colledted_card._NumCollected > 0)
            {
                card.SetCard(colledted_card, false, i+1);
            }
        }
		
		m_Selector = (GameObject)Instantiate( _SelectorPrefab, Vector3.zero, Quaternion.identity );
		
		m_Selector.SetActive( false );

		// Pinch and tap are registered now; the pan recognizer is only created here and is added
		// by EnablePan when zooming in.
		gesture_pinch = new TKPinchRecognizer();
		gesture_pinch.gestureRecognizedEvent += PinchInputBegin;
		gesture_pinch.gestureCompleteEvent += PinchInputFinish;
		TouchKit.addGestureRecognizer(gesture_pinch);

		pan_recognizer = new TKPanRecognizer();
		pan_recognizer.gestureRecognizedEvent += PanInputBegin;
		pan_recognizer.gestureCompleteEvent += PanInputFinish;		
		
		tap_recogniezer = new TKTapRecognizer(0.9f, 5.0f);
		tap_recogniezer.gestureRecognizedEvent += TapInputBegin;
		TouchKit.addGestureRecognizer(tap_recogniezer);
		
		camera_target = Cam.transform.position;
		ortho_size_target = Zoom0Fov;
		
		yield return null;
        
        for (int i = 0; i != Cards.Count; ++i)
            Cards[i]._Rewers.SetActive(false);
		
		if (GoogleAnalytics.instance != null)
			GoogleAnalytics.instance.LogScreen ("Bestiary");
    }

	/// <summary>
	/// Pan is removed only when registered, matching pan_gesture_active.
	/// </summary>
	void OnDestroy()
	{
		TouchKit.removeGestureRecognizer(gesture_pinch);
		TouchKit.removeGestureRecognizer(tap_recogniezer);
		if( pan_gesture_active )
			TouchKit.removeGestureRecognizer(pan_recognizer);
	}

    /// <summary>
    /// Fills PositionsZoom0 with world positions and PositionsDelta with offsets from center, row
    /// by row, with rows running downward. Example: WidthZoom0 8 and DistanceXZoom0 2 give a
    /// half-width offset of 7, so columns sit at x -7, -5 up to 7 around center.
    /// </summary>
    void GenerateZoom0(Vector3 center)
	{
		center.z = 0.0f;
		Vector3 center_offset = new Vector3((WidthZoom0-1) * DistanceXZoom0, (HeightZoom0-1) * DistanceYZoom0, 0.0f) * 0.5f;
		
		PositionsZoom0.Clear();
		PositionsDelta.Clear();
		// Generate whole showroom
		for (int y=0; y!=HeightZoom0; ++y)
		{
			for (int x=0; x!=WidthZoom0; ++x)
			{
				Vector3 position = new Vector3(x * DistanceXZoom0, y * DistanceYZoom0, 0.0f);
				position -= center_offset;
				position.y = -position.y;
				PositionsZoom0.Add(center + position);
				PositionsDelta.Add(position);
			}
		}
	}
	
	
	
	/// <summary>
	/// Makes a 2D collider at position covering three columns by two rows of slot spacing.
	/// </summary>
	BoxCollider2D CreateZoom0Button( Vector3 position, int index )
	{				
		GameObject go = new GameObject("Zoom 0 button " + index.ToString());
		BoxCollider2D b2d = go.AddComponent< BoxCollider2D >( );
		go.transform.position = position;
		b2d.size = new Vector2( DistanceXZoom0 * 3.0f, DistanceYZoom0 * 2.0f );
		
		return b2d;
	}

	
	
	/// <summary>
	/// A tap on the grid zooms straight to the nearest card; a tap while zoomed in flips the
	/// focused card if the tap lands on it.
	/// </summary>
	void TapInputBegin(TKTapRecognizer rec)
	{
		if( ZoomLevel == 0 )
		{
			// Ignores taps once a pinch has already moved the zoom.
			if( pinch_zoom0to1 > 0.01f )
				return;
			
			if( rec != null )
			{
				Vector3 touch_pos = Cam.ScreenToWorldPoint((Vector3)rec.touchLocation() );
				zoom2_page = CardCast( touch_pos );
			}
			
			
			if( zoom2_page != -1 )
				zoom2_clicked_card = Cards[zoom2_page];
			else
				zoom2_clicked_card = null;
			
			if( zoom2_page == -1 )
				return;
			
			cam_start_pos = camera_zero;
			cam_pinch_pos = Cards[zoom2_page].transform.position;
			cam_pinch_pos.z = -5.0f;
			cam_target_pos = Cards[zoom2_page].transform.position;
			cam_target_pos.z = -5.0f;
			
			camera_target = cam_target_pos;
			// 2.5 is the close-up orthographic size, the same end value used by pinches and
			// UpdateZoom01.
			ortho_size_target = 2.5f;
			
			ZoomLevel = 2;
			pinch_zoom0to1 = 1.0f;
			
			EnablePan();
		}
		else if( ZoomLevel == 2 )
		{
			if( rec != null )
			{
				Vector3 touch_pos = Cam.ScreenToWorldPoint((Vector3)rec.touchLocation() );
				// Flip returns false when the card is empty or already turning, so the sound plays
				// only on a real flip.
				if( zoom2_page == CardCast( touch_pos ) && zoom2_clicked_card.Flip() == true )
					AudioSource.PlayClipAtPoint(_CardFlipSound, Vector3.zero, GameSettings.SfxVolume );
			}
		}
	}
	
	
	
	/// <summary>
	/// The first recognized event of a pinch picks the card to zoom toward; later events add the
	/// scaled pinch change to pinch_zoom0to1. Example: in grid view a deltaScale of 0.2 on an
	/// 1100-pixel-wide screen adds 0.2 / 1100 * 550 = 0.1.
	/// </summary>
	void PinchInputBegin( TKPinchRecognizer rec )
	{
		if( ZoomLevel == 0 )
		{
			if( !pinch_active )
			{
				pinch_active = true;
				
				Vector3 screen_pos = Cam.ScreenToWorldPoint((Vector3)rec.touchLocation() );
				zoom2_page = CardCast( screen_pos );					
				if( zoom2_page != -1 )
					zoom2_clicked_card = Cards[zoom2_page];
				else
				{
					zoom2_clicked_card = null;
					// Resetting pinch_active makes the next event try the pick again.
					pinch_active = false;
					return;
				}

				cam_start_pos = camera_zero;
				cam_pinch_pos = Cards[zoom2_page].transform.position;
				cam_pinch_pos.z = -5.0f;
				cam_target_pos = Cards[zoom2_page].transform.position;
				cam_target_pos.z = -5.0f;
			}
			else
			{
				float delta_pinch = rec.deltaScale / Screen.width;
				pinch_zoom0to1 = Mathf.Clamp01(pinch_zoom0to1 + delta_pinch * 550.0f);
				UpdateZoom01();
			}	
		}
		
		if( ZoomLevel == 2 )
		{
			if( !pinch_active )
			{
				pinch_active = true;
				
				// Zoomed in, the card under the camera centre is the one being pinched away from.
				Vector3 screen_pos = Cam.transform.position;
				zoom2_page = CardCast( screen_pos );	
				if( zoom2_page != -1 )
					zoom2_clicked_card = Cards[zoom2_page];
				else
				{
					zoom2_clicked_card = null;
					return;
				}
								
				// Rebuilds the grid centre so that this card would sit in its own grid slot,
				// making the zoom-out end over the card's place in the grid.
				camera_zero = Cards[zoom2_page].transform.position - PositionsDelta[zoom2_page];
				camera_zero.z = -5.0f;
				
				cam_start_pos = camera_zero;
				cam_pinch_pos = zoom2_clicked_card.transform.position;
				cam_pinch_pos.z = -5.0f;
			}
			else
			{
				// Zooming out lowers pinch_zoom0to1 from 1, with a larger gain than in grid view.
				float delta_pinch = rec.deltaScale / Screen.width;
				pinch_zoom0to1 = Mathf.Clamp01(pinch_zoom0to1 + delta_pinch * 850.0f );
				UpdateZoom01();
			}				
		}
	}	
	
	/// <summary>
	/// The first recognized event only arms the pan; later ones move camera_target.x against the
	/// finger by 6 world units per screen width, ignoring steps under 1% of the width.
	/// </summary>
	void PanInputBegin(TKPanRecognizer rec)
	{	
		if( !pan_active )
		{			
			pan_active = true;
			return;
		}
		else
		{
			float delta_pan = rec.deltaTranslation.x / Screen.width;
			if( Mathf.Abs(delta_pan) > 0.01f )
			{
				camera_target -= Vector3.right * ( delta_pan * 6.0f );
			}
		}
	}
	
	/// <summary>
	/// Snaps to the nearest page. Example: first card at x -10, spacing 2 and camera_target.x -4.6
	/// give 2.7, which rounds to page 3 and snaps to x -4.
	/// </summary>
	void PanInputFinish(TKPanRecognizer rec = null)
	{	
		pan_active = false;
		zoom2_page = Zoom2CurrentPage( );
		camera_target.x = first_card_position.x + zoom2_page * DistanceXZoom0;
		
		if( zoom2_page != -1 )
		{
			zoom2_clicked_card = Cards[zoom2_page];
			cam_target_pos = Cards[zoom2_page].transform.position;
			cam_target_pos.z = -5.0f;
		}
		else
		{
			zoom2_clicked_card = null;
		}
	}
		
	void EnablePan( )
	{
		if( !pan_gesture_active )
		{
			TouchKit.addGestureRecognizer( pan_recognizer );
			pan_gesture_active = true;
			// Lays the cards out in a row around the focused card as pan starts.
			MoveToZoom2( zoom2_clicked_card );
		}
	}
	
	void DisablePan( )
	{
		if( pan_gesture_active )
		{
			TouchKit.removeGestureRecognizer( pan_recognizer );
			pan_gesture_active = false;
			// Returns the cards to the grid around camera_zero.
			MoveToZoom0( zoom2_clicked_card );
		}
	}
	
	/// <summary>
	/// Snaps the zoom at the halfway mark: from the grid, 0.5 or more zooms in, and while zoomed
	/// in, more than 0.5 stays in; otherwise the camera returns to cam_start_pos and the grid.
	/// </summary>
	void PinchInputFinish(TKPinchRecognizer rec)
	{
		pinch_active = false;
		
		if( ZoomLevel == 0 )
		{
			if( pinch_zoom0to1 >= 0.5f )
			{
				camera_target = cam_target_pos;
				ortho_size_target = 2.5f;
				
				ZoomLevel = 2;
				pinch_zoom0to1 = 1.0f;
				
				EnablePan();
			}
			else
			{
				camera_target = cam_start_pos;
				ortho_size_target = Zoom0Fov;
				
				ZoomLevel = 0;
				pinch_zoom0to1 = 0.0f;
				
				DisablePan();
			}
		}
		else if( ZoomLevel == 2 )
		{
			if( pinch_zoom0to1 > 0.5f )
			{
				camera_target = cam_target_pos;
				ortho_size_target = 2.5f;
				
				ZoomLevel = 2;
				pinch_zoom0to1 = 1.0f;
				
				EnablePan();
			}
			else
			{
				camera_target = cam_start_pos;
				ortho_size_target = Zoom0Fov;
				
				ZoomLevel = 0;
				pinch_zoom0to1 = 0.0f;
				
				DisablePan();
			}
		}
	}
	
	/// <summary>
	/// Moves camera and size targets in step with pinch progress; at 0.4 the target is 40% of the
	/// way to the card and the size 40% of the way from Zoom0Fov to 2.5.
	/// </summary>
	void UpdateZoom01()
	{
		Vector3 position = Vector3.Lerp( cam_start_pos, cam_pinch_pos, pinch_zoom0to1);
		ortho_size_target = Mathf.Lerp( Zoom0Fov, 2.5f, pinch_zoom0to1 );
		camera_target = position;
	}
	
	void Update()
	{	
		// Eases a quarter of the remaining distance per frame, so the camera settles over several
		// frames rather than jumping.
		Cam.transform.position = Vector3.Lerp(Cam.transform.position, camera_target, 0.25f);
		Cam.orthographicSize = Mathf.Lerp(Cam.orthographicSize, ortho_size_target, 0.25f);
		
		for( int i = 0; i != Cards.Count; ++i )
		{
			Cards[i].MasterSize = pinch_zoom0to1;
		}
		
		RaycastHit hit;
		hit = new RaycastHit();
		// The back button is hit-tested with a 3D raycast from FrontCam, not through TouchKit.
		if( Input.GetMouseButtonDown( 0 ) && _BackButton.collider.Raycast( FrontCam.ScreenPointToRay( Input.mousePosition ), out hit, 1000.0f ) )
		{
			// exit_button_active lets the exit from the grid start only once; Exit runs after 0.2
			// seconds so the press effect can show.
			if( ZoomLevel == 0 && exit_button_active == true )
			{
				exit_button_active = false;
				PushButton( );
				Invoke("Exit", 0.2f);
			}
			
			if( ZoomLevel == 2 )
			{
				PushButton( );
				
				camera_target = cam_start_pos;
				ortho_size_target = Zoom0Fov;
				
				ZoomLevel = 0;
				pinch_zoom0to1 = 0.0f;
				
				DisablePan();
			}
		}

		// Releasing anywhere restores the idle back-button look.
		if( Input.GetMouseButtonUp( 0 ) )	
		{
			_BackButtonOff.SetActive( true );
			_BackButtonOn.SetActive( false );	
		}
		
		// Escape acts like the back button.
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			if( ZoomLevel == 0 && exit_button_active == true )
			{
				exit_button_active = false;
				PushButton( );
				Invoke("Exit", 0.2f);
			}
			
			if( ZoomLevel == 2 )
			{
				PushButton( );
				
				camera_target = cam_start_pos;
				ortho_size_target = Zoom0Fov;
				
				ZoomLevel = 0;
				pinch_zoom0to1 = 0.0f;
				
				DisablePan();
			}
		}
	}
	
	void PushButton( )
	{
		_BackButtonOff.SetActive( false );
		_BackButtonOn.SetActive( true );	
		_BackButtonFx.Emit( 1 );
		AudioSource.PlayClipAtPoint(_BackButtonSfx, Vector3.zero, GameSettings.SfxVolume );
	}
	
	/// <summary>
	/// focused_card is not read; the grid is rebuilt from camera_zero, which a pinch while zoomed
	/// in may have moved.
	/// </summary>
	void MoveToZoom0( BestiaryCard focused_card )
	{
		GenerateZoom0( camera_zero );

		
		for( int i=0; i != Cards.Count; ++i )
		{
			Cards[i].Move( PositionsZoom0[i], true );
		}
		
		ZoomLevel = 0;
	}
	
	/// <summary>
	/// Places every card on one horizontal row, keeping the focused card where it is. Example:
	/// focus at x 3, index 5 and spacing 2 put card 0 at x -7.
	/// </summary>
	void MoveToZoom2( BestiaryCard focused_card )
	{
		if( focused_card == null )
			return;
		
		int index = Cards.IndexOf( focused_card );
		
		zoom2_page = index;
		Vector3 focus_position = focused_card.transform.position;

		first_card_position = focus_position + ( Vector3.right * ( -index * DistanceXZoom0 ) );
		
		for( int i = 0; i != Cards.Count; ++i )
		{
			int delta_index = i - index;
			Cards[i].Move( focus_position + ( Vector3.right * ( delta_index * DistanceXZoom0 ) ), true );
		}
		
		Vector3 cam_end = focused_card.transform.position; ;
        cam_end.z = -5.0f;

        ZoomLevel = 2;
	}
	
	/// <summary>
	/// Returns the index of the card nearest to touch_pos on the z = 0 plane, or -1 when even the
	/// nearest is more than 1.5 units away.
	/// </summary>
	int CardCast( Vector3 touch_pos )
	{
		touch_pos.z = 0.0f;
		float   nearest	    = 10000.0f;
		int	    index	    = 0;
		for( int i = 0; i != Cards.Count; ++i )
		{
			float distance = Vector3.Distance( Cards[i].transform.position, touch_pos );
			if( distance < nearest )
			{
				nearest = distance;
				index = i;
			}
		}
		
		if( nearest > ( 1.5f ) )
			return -1;
		
		return index;		
	}
	
	int Zoom2CurrentPage( )
	{
		float cam_fix = ( camera_target.x - first_card_position.x ) / DistanceXZoom0;
		// The page is clamped to indices 0 to 23.
		int page = Mathf.Clamp( Mathf.RoundToInt( cam_fix ), 0, 23 );
		return page;
	}
	
	bool			exit_button_active = true;
	
	/// <summary>
	/// Blocks GameInput and fades to black; only when the fade completes are the stage-selector
	/// flag stored and the loading screen shown.
	/// </summary>
	void Exit()
	{
		GameInput.IsActive = false;
		
		_Fader.SetActive( true );
		_Fader.renderer.material.color = new Color( 0.0f, 0.0f, 0.0f, 0.0f );
		GoTweenConfig tween_fader = new GoTweenConfig();
		tween_fader.materialColor( new Color( 0.0f, 0.0f, 0.0f, 1.0f ), "_Color", false );
		tween_fader.onComplete( ( f ) => 
		{ 
			PlayerPrefsWrapper.SetInt( "ShowStageSelector", 1 );
			TSingleton<LevelLoadingScreen>.singleton.Visible = true;
		} );
		
		Go.to( _Fader, 0.5f, tween_fader );
	}

	//-------------------- HELPERS ---------------------
	[ Conditional("ENABLE_LOGS")]
	static void Log( string log )
	{
		// Calls to Log are dropped at compile time unless ENABLE_LOGS is defined.
		UnityEngine.Debug.Log("Bestiary: " + log );
	}
}
