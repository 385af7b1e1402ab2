/*
 * Scrolls a vertical list of item transforms by dragging inside a box collider, with limits of
 * plus or minus (_ScrollHeight/2 - _ItemExt.y/2) in the items' local Y. It also drives a scrollbar
 * thumb described by the nested SliderData. Touch handling follows a single touch, adds up
 * TotalDeltaMoved over that touch and raises EventClicked on click. MoveItems and its variants
 * refresh the thumb after moving. SetItems replaces the list, realigns it and refreshes the thumb
 * a frame later, and other methods focus an item, reset the scroll or reorder entries.
 */
using UnityEngine;
using System.Collections;
using System;

public class DialogCOScrollerOpt : TDialogComponent {

	/// <summary>
	/// Scrollbar thumb settings. Showing and hiding go through _Fade when it is set, otherwise they
	/// toggle _SliderRoot; with neither set, visibility requests have no effect.
	/// </summary>
	[System.Serializable]
	public class SliderData
	{
		public GameObject _SliderRoot 	= null;
		public Transform _Slider 		= null;
		public float 	 _MaxPosY     	= 0.0f;
		/// <summary>
		/// Thumb Y scale used when every item fits in the visible slots; fewer visible items bring
		/// the scale closer to 1.
		/// </summary>
		public float 	 _MaxScale		= 10.02f;
		public DialogFadeInOut _Fade 	= null;

        // Private members
        private float m_fCurrentMaxPosY = 0.0f;
		/// <summary>
		/// Thumb rest position captured by Init; UpdatePos offsets the thumb downward from it.
		/// </summary>
		private Vector3 m_vInitPos		= Vector3.zero;
        /// <summary>
        /// Once false, the Visible and SetVisible setters ignore requests.
        /// </summary>
        private bool    m_bIsActive     = true;

        public bool IsActive
        {
            get{
                return m_bIsActive;
            }

            set{
                // Only a change acts: switching off also hides the thumb, while switching on only
                // records the flag.
                if( m_bIsActive != value )
                {
                    m_bIsActive = value;
                    if( value == false )
                    {
                        if( _Fade )
                        {
                            _Fade.SetVisible( value );
                        }
                        else
                        if( _SliderRoot )
                        {
                            _SliderRoot.SetActive( value );
                        }
                    }
                }
            }
        }

        public bool Visible
        {
            get{
                if( _Fade )
                {
                    return _Fade.Visible;
                }
                else
                if( _SliderRoot )
                {
                    return _SliderRoot.activeSelf;
                }

                // With neither _Fade nor _SliderRoot set, the thumb counts as hidden.
                return false;
            }

            set{
                if( IsActive )
                {
                    if( _Fade )
                    {
                        _Fade.Visible = value;
                    }
                    else
                    if( _SliderRoot )
                    {
                        _SliderRoot.SetActive( value );
                    }
                }
            }
        }
		
		public bool HasSlider
		{
			get{ return _Slider != null; }
		}
		
		/// <summary>
		/// Must run before UpdatePos, which moves the thumb relative to the position recorded here;
		/// it does nothing without a thumb.
		/// </summary>
		public void Init()
		{
			if( _Slider )
			{
				m_vInitPos = _Slider.localPosition;
				m_fCurrentMaxPosY = _MaxPosY;
			}
		}
		
		public void UpdatePos( Transform[] tItems, Vector2 vItemExt, float fScrollHeight )
		{
			// The thumb's travel fraction is the share of scrollable distance already passed. With
			// _ScrollHeight 130 and item height 10, fOffset is 120. If the first item is at 60 and
			// the last at -140, the total is 80 and fDist is 0, so the thumb rests. After
			// scrolling up by 80, the last item is at -60, fDist is 1 and the thumb sits
			// m_fCurrentMaxPosY lower.
			if( IsActive &&
				_Slider &&
                tItems.Length > 0 )
			{
				// Get max distance we can move
				float fOffset = fScrollHeight - vItemExt.y;
				
				// Calculate Total Scroll Distance
				// (dist from first item to center) + (dist from last item to center)
				float fTotalScrollDist = Mathf.Abs( tItems[tItems.Length-1].localPosition.y ) - fOffset / 2.0f + (Mathf.Abs( tItems[0].localPosition.y ) - fOffset / 2.0f);
				// Skips the update when there is nothing to scroll, which also avoids dividing by
				// zero.
				if( fTotalScrollDist > 0.0f )
				{
					// Calculate current distance and lerp the slider position
					float fDist = 1.0f - Mathf.Clamp01( (Mathf.Abs( tItems[tItems.Length-1].localPosition.y ) - fOffset / 2.0f) / fTotalScrollDist );
					float fVal  = fDist * m_fCurrentMaxPosY;
					_Slider.localPosition = m_vInitPos - new Vector3( 0.0f, fVal, 0.0f );
				}
			}
		}
		
		public void UpdateSliderStatus( int nNumItems, int nNumVisibleItems )
		{
            // The thumb is shown only when items outnumber the visible slots.
            Visible = nNumItems > nNumVisibleItems;
			if( Visible &&
				_Slider )
			{
				// Update Slider size
				float fDist  	= (float)nNumVisibleItems / (float)(nNumItems);
				float fSize		= Mathf.Lerp( 1.0f, _MaxScale, fDist );

				// Update max distance to lerp the slider
				m_fCurrentMaxPosY = Mathf.Lerp( _MaxPosY, 0.0f, fDist );

				_Slider.localScale = new Vector3( _Slider.localScale.x, fSize, _Slider.localScale.z );
			}
		}

        /// <summary>
        /// Uses the same routing as the Visible setter, but calls _Fade.SetVisible instead of
        /// assigning _Fade.Visible.
        /// </summary>
        public void SetVisible( bool bVisible )
        {
            if( IsActive )
            {
                if( _Fade )
                {
                    _Fade.SetVisible( bVisible );
                }
                else
                if( _SliderRoot )
                {
                    _SliderRoot.SetActive( bVisible );
                }
            }
        }
	}

    /// <summary>
    /// Number of items that fit in view; SetItems, the thumb sizing and ItemsVisible all compare
    /// against it.
    /// </summary>
    public int              _NumVisibleSlots    = 10;
	/// <summary>
	/// Height of the visible scroll area; the first item rests at _ScrollHeight/2 - _ItemExt.y/2
	/// and the last can rise no higher than the negative of that.
	/// </summary>
	public float			_ScrollHeight		= 130.1f;
	public Vector2			_ItemExt	= Vector2.zero;
    public Transform[]      _Items 		= null;
    public SliderData       _Slider;

    // Event
    public event Action<DialogCOScrollerOpt, int, Vector3, Camera> EventClicked;

    // Cached Components
    private Transform m_COTransform = null;

    // Gets/Sets
    public bool ScrollEnabled
    {
        get
        {
            return m_COBoxCollider.enabled;
        }

        set
        {
            // Enabling still requires content taller than _ScrollHeight; otherwise the request
            // disables scrolling instead.
            if( value == true &&
                _Items.Length * _ItemExt.y > _ScrollHeight )
            {
                m_COBoxCollider.enabled = true;
            }
            else
            {
                m_COBoxCollider.enabled = false;

				// Cancel any pending touch
				m_nTouchID = INVALID_TOUCH;
            }
        }
    }

    /// <summary>
    /// True when the first item is above its rest position, meaning a downward drag has room; false
    /// for an empty list.
    /// </summary>
    public bool CanScrollMoveDown
    {
        get
        {
            // If there are some items...
            if( _Items.Length > 0 )
            {
                // If the items are too high...
                if( _Items[0].localPosition.y > _ScrollHeight / 2.0f - _ItemExt.y / 2.0f )
                {
                    return true;
                }
            }

            return false;
        }
    }
	
	private Vector3			m_vLastMousePos;
	private BoxCollider		m_COBoxCollider;
	/// <summary>
	/// Sum of absolute vertical movement during the current touch, reset on press and release;
	/// dragging 3 up and then 2 down gives 5.
	/// </summary>
	private float			m_fTotalDeltaMoved = 0.0f;

    public Transform COTransform
    {
        get
        {
            return m_COTransform;
        }
    }

    public float TotalDeltaMoved
    {
        get
        {
            return m_fTotalDeltaMoved;
        }

        private set
        {
            m_fTotalDeltaMoved = value;
        }
    }
	
	protected override void	Awake()
	{
		base.Awake();

        m_COTransform = transform;
		
		m_COBoxCollider = _Collider as BoxCollider;
        // 12 items of height 10 total 120, which is below the default 130.1, so the collider
        // starts disabled and the list can't be dragged.
        m_COBoxCollider.enabled = _Items.Length * _ItemExt.y > _ScrollHeight;
		// Init runs before UpdateSliderStatus so the thumb's rest position is recorded first.
		_Slider.Init();
		_Slider.UpdateSliderStatus( _Items.Length, _NumVisibleSlots );
	}
	
	public override bool	EvBtnDown( Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent,int,Camera> performAction )
	{
		RaycastHit	coRayHit;

		if( IsActive == true &&
            m_nTouchID == INVALID_TOUCH &&
			_Collider.Raycast( coRay, out coRayHit, Mathf.Infinity ))
		{
			m_nTouchID     = nID;
            m_vLastMousePos = vPos;
			TotalDeltaMoved = 0.0f;
		}

		return m_nTouchID != INVALID_TOUCH;
	}
	
    public override void		EvBtn( TDialog.InputData cInputData )
    {
        if (m_nTouchID == cInputData.nID)
        {
			Vector3 vDelta = cInputData.coCamera.ScreenToWorldPoint( cInputData.vPos ) -
							 cInputData.coCamera.ScreenToWorldPoint( m_vLastMousePos );
			m_vLastMousePos = cInputData.vPos;
            MoveItems( vDelta.y );
			TotalDeltaMoved += Mathf.Abs( vDelta.y );
        }
    }

    public override bool    EvBtnUp( Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent,int,Camera> performAction )
	{
		if( m_nTouchID == nID )
		{
			m_nTouchID = INVALID_TOUCH;
			TotalDeltaMoved = 0.0f;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Needs at least one item, with _Items[0] at the top. With _ScrollHeight 130 and item height
	/// 10 the limits are plus or minus 60. A first item at 100 dragged by -50 gets a delta of -40
	/// and stops at 60; dragging up, the last item stops at -60.
	/// </summary>
	public void 			MoveItems( float fDelta )
	{
		if( fDelta >= 0.0f )
		{
            // If the last element can't be visible...
			if( _Items[_Items.Length-1].localPosition.y + fDelta >= -_ScrollHeight / 2.0f + _ItemExt.y / 2.0f )
			{
                fDelta = -_Items[_Items.Length-1].localPosition.y - _ScrollHeight / 2.0f + _ItemExt.y / 2.0f;
			}
		}
		else
		{
            // If the first element can't be above the limits...
			if( _Items[0].localPosition.y + fDelta <= _ScrollHeight / 2.0f - _ItemExt.y / 2.0f )
			{
                fDelta = -_Items[0].localPosition.y + _ScrollHeight / 2.0f - _ItemExt.y / 2.0f;
			}
		}
		
		for( int i = 0; i < _Items.Length; ++i )
		{
            _Items[i].localPosition += new Vector3( 0.0f, fDelta, 0.0f );
		}
		
		_Slider.UpdatePos( _Items, _ItemExt, _ScrollHeight );
	}

    /// <summary>
    /// Runs MoveItems' upward clamp test without moving anything. It returns false when a positive
    /// delta would bring the last item to or past its limit; any negative delta returns true.
    /// </summary>
    public bool CanMoveUp( float fDelta )
    {
        if (fDelta >= 0.0f)
        {
            // If the last element can't be visible...
            if (_Items[_Items.Length - 1].localPosition.y + fDelta >= -_ScrollHeight / 2.0f + _ItemExt.y / 2.0f)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Differs from MoveItems only in the downward clamp, which uses the second item and a full
    /// item height. _Items[1] stops at _ScrollHeight/2 - _ItemExt.y, which is 55 for 130 and 10, so
    /// at least two items are needed.
    /// </summary>
    public void MoveItemsFix(float fDelta)
    {
        if (fDelta >= 0.0f)
        {
            // If the last element can't be visible...
            if (_Items[_Items.Length - 1].localPosition.y + fDelta >= -_ScrollHeight / 2.0f + _ItemExt.y / 2.0f)
            {
                fDelta = -_Items[_Items.Length - 1].localPosition.y - _ScrollHeight / 2.0f + _ItemExt.y / 2.0f;
            }
        }
        else
        {
            // If the first element can't be above the limits...
            if (_Items[1].localPosition.y + fDelta <= _ScrollHeight / 2.0f - _ItemExt.y)
            {
                fDelta = -_Items[1].localPosition.y + _ScrollHeight / 2.0f - _ItemExt.y;
            }
        }

        for (int i = 0; i < _Items.Length; ++i)
        {
            _Items[i].localPosition += new Vector3(0.0f, fDelta, 0.0f);
        }

        _Slider.UpdatePos(_Items, _ItemExt, _ScrollHeight);
    }

    /// <summary>
    /// Shifts only the inclusive range nStartIndex..nEndIndex, without clamping, then refreshes the
    /// thumb.
    /// </summary>
    public void MoveItems( float fDelta, int nStartIndex, int nEndIndex )
    {
        for (int i = nStartIndex; i <= nEndIndex; ++i)
        {
            _Items[i].localPosition += new Vector3(0.0f, fDelta, 0.0f);
        }

        _Slider.UpdatePos(_Items, _ItemExt, _ScrollHeight);
    }

    // We calculate if items between those two indexes are or can be visible (taking into account the items can be moved)
    public bool ItemsVisible( int nStartIndex, int nEndIndex, int nPlayerIndex, int nNumFriendsBeated )
    {
        float fVisibleLimits = 0.0f;
        // With one or more friends beaten the answer is always true; the limit check runs only for
        // zero or fewer.
        if( nNumFriendsBeated <= 0 )
        {
            // If we are including the player bar inside a list between X and Y
            if( nStartIndex > nPlayerIndex &&
                nEndIndex <= nPlayerIndex )
            {
                // Uses integer division: with 10 slots and height 10 this gives 41, against 51 in
                // the other branch. The narrower limit applies when nEndIndex <= nPlayerIndex <
                // nStartIndex.
                fVisibleLimits = _ItemExt.y * ( (_NumVisibleSlots-1) / 2) + 1.0f;
            }
            else
            {
                fVisibleLimits = _ItemExt.y * (_NumVisibleSlots/2) + 1.0f;
            }
            // && binds tighter than ||, so the result is true when either end item lies strictly
            // inside the range from -fVisibleLimits to fVisibleLimits.
            return  _Items[nStartIndex].localPosition.y > -fVisibleLimits &&
                    _Items[nStartIndex].localPosition.y <  fVisibleLimits ||
                    _Items[nEndIndex].localPosition.y > -fVisibleLimits &&
                    _Items[nEndIndex].localPosition.y <  fVisibleLimits;
        }
        return true;

    }
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube( transform.position, new Vector3( _ItemExt.x, _ItemExt.y, 1.0f ) );
		
		Gizmos.color = Color.blue;
		if( _Collider )
		{
			// The blue box shows the scroll area: collider width by _ScrollHeight.
			Gizmos.DrawWireCube( transform.position, new Vector3( (_Collider as BoxCollider).size.x, _ScrollHeight, 1.0f ) );
		}
	}

	public void SetItems( Transform[] tItems, float fExtraHeight )
	{
        _Items      = tItems;
        // Scrolling needs both more items than slots and a total height, plus fExtraHeight, above
        // _ScrollHeight.
        m_COBoxCollider.enabled = _Items.Length > _NumVisibleSlots &&
                                  _Items.Length * _ItemExt.y + fExtraHeight > _ScrollHeight;

        // If were updating items, we check if the first one is not out of the scene boundaries
        if( tItems.Length > 0 )
        {
            float fStartPosDelta = 0.0f;
            // If the first element would be out of bounds...
            if( _Items[0].localPosition.y < _ScrollHeight / 2.0f - _ItemExt.y / 2.0f )
			{
                fStartPosDelta = -_Items[0].localPosition.y + _ScrollHeight / 2.0f - _ItemExt.y / 2.0f;
			}
            else
            {
                // A list that fits in the slots is brought down so its first item rests at the
                // top.
                if( tItems.Length <= _NumVisibleSlots && _Items[0].localPosition.y > _ScrollHeight / 2.0f - _ItemExt.y / 2.0f )
                {
                    fStartPosDelta = -_Items[0].localPosition.y + _ScrollHeight / 2.0f - _ItemExt.y / 2.0f;
                }
                else
                if( tItems.Length > _NumVisibleSlots && _Items[_Items.Length - 1].localPosition.y > -(_ScrollHeight / 2.0f - _ItemExt.y / 2.0f) )
                {
                    fStartPosDelta = -_Items[_Items.Length-1].localPosition.y - (_ScrollHeight / 2.0f - _ItemExt.y / 2.0f);
                }
            }
            
            if (fStartPosDelta != 0.0f)
            {
                for( int i = 0; i < _Items.Length; ++i )
		        {
                    _Items[i].localPosition += new Vector3( 0.0f, fStartPosDelta, 0.0f );
		        }
            }
        }

        // Without a thumb, the delayed slider refresh is skipped entirely.
        if( _Slider.HasSlider )
		{
			// We need to wait a frame since TexTurboOptRenderer delays a couple of frames to do his things
			StartCoroutine( UpdateSliderStatus() );
        }
	}
	
	private IEnumerator UpdateSliderStatus()
	{
		// We need to wait a frame since TexTurboOptRenderer delays a couple of frames to do his things
		yield return null;
		
		// Update slider size
		_Slider.UpdateSliderStatus( _Items.Length, _NumVisibleSlots );
			
		// Update slider pos
		_Slider.UpdatePos( _Items, _ItemExt, _ScrollHeight );
	}


	public void SetFocusOnItem( int nItemIndex )
	{
        // Moves the item toward local Y -_ItemExt.y/2, subject to MoveItems clamping, and only
        // when the content is taller than _ScrollHeight. An item at -80 with height 10 gets a
        // delta of 75 and ends at -5.
        nItemIndex = Mathf.Clamp(nItemIndex, 0, _Items.Length - 1);

		if( nItemIndex < _Items.Length &&
            _Items.Length * _ItemExt.y > _ScrollHeight )
		{
            MoveItems( -_Items[nItemIndex].localPosition.y - _ItemExt.y / 2.0f );
		}
	}

    public void SetFocusOnItemNoOffset(int nItemIndex)
    {
        nItemIndex = Mathf.Clamp(nItemIndex, 0, _Items.Length - 1);

        if (nItemIndex < _Items.Length &&
            _Items.Length * _ItemExt.y > _ScrollHeight)
        {
            // Aims the item at local Y 0 instead of half an item below it.
            MoveItems(-_Items[nItemIndex].localPosition.y);
        }
    }

    /// <summary>
    /// Returns the unclamped delta that would bring the item to Y 0, or 0 when the content fits or
    /// the index is past the end.
    /// </summary>
    public float GetDeltaFocusItem(int nItemIndex)
    {
        if (nItemIndex < _Items.Length &&
            _Items.Length * _ItemExt.y > _ScrollHeight)
        {
            return -_Items[nItemIndex].localPosition.y;
        }
        return 0.0f;
    }

    public void ResetScroll()
    {
        if (_Items.Length > 0)
        {
            // Delta that puts the first item back at its rest position; every item moves by the
            // same amount.
            float fStartPosDelta = _ScrollHeight / 2.0f - _ItemExt.y / 2.0f - _Items[0].localPosition.y;
            for (int i = 0; i < _Items.Length; ++i)
            {
                _Items[i].localPosition += new Vector3(0.0f, fStartPosDelta, 0.0f);
            }
        }
    }

    /// <summary>
    /// Reorders references only, leaving positions unchanged. [A,B,C,D] with MoveItem(0,2) becomes
    /// [B,C,A,D], because the insertion index applies after removal.
    /// </summary>
    public void MoveItem(int nItem1From, int nItemTo)
    {
        // We move the item from one side to the other
        System.Collections.Generic.List<Transform> items = new System.Collections.Generic.List<Transform>(_Items);    // Convert to list

        Transform loItem1 = items[nItem1From];
        
        items.RemoveAt(nItem1From);
        items.Insert(nItemTo, loItem1);

        _Items = items.ToArray();       // Convert back to array
    }

    /// <summary>
    /// Swapping both positions and references means each array index still maps to the same
    /// on-screen spot after the swap.
    /// </summary>
    public void SwitchItems( int nItem1Index, int nItem2Index )
    {
        // We basically switch both positions and references
        Vector3 vItem1LocalPos = _Items[nItem1Index].localPosition;
        Vector3 vItem2LocalPos = _Items[nItem2Index].localPosition;

        _Items[nItem1Index].localPosition = vItem2LocalPos;
        _Items[nItem2Index].localPosition = vItem1LocalPos;

        // We also change the references
        System.Collections.Generic.List<Transform> items = new System.Collections.Generic.List<Transform>( _Items );    // Convert to list

        Transform loItem1 = items[nItem1Index];
        Transform loItem2 = items[nItem2Index];

        items[nItem1Index] = loItem2;
        items[nItem2Index] = loItem1;

        _Items = items.ToArray();       // Convert back to array
    }

    public override bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
    {
        // Listeners run before the base click handling.
        if( EventClicked != null )
        {
            EventClicked( this, nID, vPos, coCamera );
        }

        return base.EvBtnClick(nID, vPos, coCamera, performAction);
    }
}
