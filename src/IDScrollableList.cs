using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Provides a scrollable list of items.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class IDScrollableList : TDialogComponent
{
	// Additional Events
	public event Action<IDScrollableList, int, Vector3, Camera> EventTouchClicked;
	public event Action<IDScrollableList, int, Vector3, Camera> EventTouchDown;
	public event Action<IDScrollableList, int, Vector3, Camera> EventTouchUp;
	public event Action<IDScrollableList, int, Vector3, Camera> EventTouchPressed;
	
	public event Action<float> EventItemsMoved;
	public event Action<IDScrollableItem> EventItemAdded;
	public event Action<IDScrollableItem[]> EventItemsAdded;
	public event Action<IDScrollableItem> EventItemRemoved;
	
	
	//
	// Attributes
	//
	
	/// <summary>
	/// Height of the scrollable list. Defines the max Y value of the
	/// first and the min Y value of the last item. This is important,
	/// because otherwise the mouse events will not be registered correctly,
	/// if the items leave the scrollable area.
	/// </summary>
	[Header("Scroll Size")]
	public float	_Height             = 130f;
	public float	_Width              = 130f;
	
	[Header("Scroll Settings")]
	public bool     _AutoFocus;
	[Range(0,1)]
	public float    _AutoFocusSwipeDetect = 0.4f;
	
	/// <summary>
	/// Items inside the scrollable list.
	/// </summary>
	[Header("Scrollable Items")]
	[ArrayPrettyIndexer(1, "Item")]
	public IDScrollableItem[] _Items;

	/// <summary>
	/// Scrollbar for the scrollable list.
	/// </summary>
	[Header("Scrollbar")]
	public IDScrollableListScrollbar _Scrollbar;
	public bool _ScrollbarVisibleOnTouchDown;
	public bool _ScrollbarVisibleOnMove;
	
	[Header("Speed Settings")]
	/// <summary>
	/// The touch end speed multiplier.
	/// </summary>
	public float	_SpeedMultiplier    = 10f;
	
	/// <summary>
	/// The max speed when scrolling the list or restoring it after draggin.
	/// </summary>
	public float	_MaxSpeed           = 10f;
	
	/// <summary>
	/// The t orque animation. Which is used while holding the mouse down, after a certain
	/// amount of time. 
	/// </summary>
	public AnimationCurve _AnimTorque   = AnimationCurve.Linear(0,0,1,1);
	
	/// <summary>
	/// How much maximal torque (speed up) is enabled, while holing the mouse/finger down.
	/// </summary>
	public float	_MaxTorque          = 5f;
	
	/// <summary>
	/// How much time is needed, to enable torque animation, when holding the mouse/finger 
	/// down.
	/// </summary>
	public float	_TimeToMaxTorque    = 1f;
	
	[Header("Drag Settings")]
	/// <summary>
	/// The drag height behind the music list.
	/// </summary>
	public float	_DragHeight         = 30f;

	/// <summary>
	/// The drag speed, when the list is going back after dragged.
	/// </summary>
	public float	_DragSpeedReturn    = 10f;
	
	/// <summary>
	/// The drag speed, when the list drags.
	/// </summary>
	public float	_DragSpeed          = 10f;
	
	/// <summary>
	/// The minimum total scroll to enable dragging.
	/// </summary>
	public float	_MinTotalScrollToDrag	= 5f;
	
	
	[Header("Debug Settings")]
	public bool     _DrawGizmos;
	
	//
	// Variables
	//
	
	/// <summary>
	/// Current Scroll-Speed.
	/// </summary>
	protected float m_fSpeed;
	
	/// <summary>
	/// Current Scroll in Pixel.
	/// </summary>
	protected float m_fCurrentScroll;
	
	/// <summary>
	/// The Scroll in Pixel, which is targetet by scrolling the list.
	/// </summary>
	protected float m_fDestinationScroll;
	
	/// <summary>
	/// The max scroll.
	/// </summary>
	protected float m_fMaxScroll;
	
	/// <summary>
	/// The time torque accumulated, while hodling the mouse down.
	/// </summary>
	protected float m_fTimeTorque;
	
	/// <summary>
	/// Gets the total scroll accumulation while scrolling.
	/// </summary>
	/// <value>The total scroll.</value>
	protected float m_fTotalScroll;
	
	/// <summary>
	/// Cached transform.
	/// </summary>
	protected Transform m_COTransform;
	
	/// <summary>
	/// Last mouse position in screen space.
	/// </summary>
	protected Vector3 m_vLastMousePos;
	
	/// <summary>
	/// Cached BoxCollider
	/// </summary>
	protected BoxCollider m_COBoxCollider;
	
	/// <summary>
	/// Should the scrolling be enabled.
	/// </summary>
	protected bool m_bScrollingEnabled = true;
	
	/// <summary>
	/// Gets the total drag distance.
	/// </summary>
	/// <value>The total drag distance.</value>
	protected Vector3 m_vTotalDragDistance = Vector3.zero;
	
	/// <summary>
	/// Gets the drag distance.
	/// </summary>
	/// <value>The drag distance.</value>
	protected Vector3 m_vCurrentDragDistance = Vector3.zero;

	protected List<IDScrollableItem> m_vItems = new List<IDScrollableItem>();
	
	//
	// Accessors
	//
	public virtual float TotalItemsHeight
	{
		get { return 0f; }
	}
	
	public virtual float TotalItemsWidth
	{
		get { return 0f; }
	}
	
	/// <summary>
	/// Gets the max scroll.
	/// </summary>
	/// <value>The max scroll.</value>
	public float MaxScroll
	{
		get { return m_fMaxScroll; }
	}
	
	public float CurrentScroll
	{
		get { return m_fCurrentScroll; }
	}
	
	public float TotalScroll
	{
		get { return m_fTotalScroll; }
	}
	
	/// <summary>
	/// Gets the total drag distance.
	/// </summary>
	/// <value>The total drag distance.</value>
	public Vector3 TotalDragDistance
	{
		get { return m_vTotalDragDistance; }
	}
	
	/// <summary>
	/// Gets the drag distance.
	/// </summary>
	/// <value>The drag distance.</value>
	public Vector3 CurrentDragDistance
	{
		get { return m_vCurrentDragDistance; }
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether this instance is scrolling enabled.
	/// </summary>
	/// <value><c>true</c> if this instance is scrolling enabled; otherwise, <c>false</c>.</value>
	public bool ScrollingEnabled
	{
		get { return m_bScrollingEnabled && m_fMaxScroll > 0; }
		set
		{
			m_bScrollingEnabled = value;
			
			if (!value && IsScrollingItems)
			{
				CheckIfScrollBackFromExtraDrag();
			}
		}
	}
	
	public bool IsScrollingItems
	{
		get { return m_nTouchID != INVALID_TOUCH; }
	}
	
	protected bool ColliderEnabled
	{
		get { return m_COBoxCollider != null ? m_COBoxCollider.enabled : false; }
		set	{ if (m_COBoxCollider != null) m_COBoxCollider.enabled = value; }
	}

	//
	// Functions
	//
	
	#region messages

	protected override void Awake()
	{
		base.Awake();
		
		m_COTransform = transform;
		
		// Convert the default collider type
		// Note: The collider must have a BoxCollider type
		m_COBoxCollider = _Collider as BoxCollider;
		
		// Init items
		InitItems();
	}
	
	private void Start()
	{
		// Init Scrollbar
		if (_Scrollbar != null)
		{
			_Scrollbar.Init(this);
		}
		
		// Hide scrollbar if visible on touch
		if (_Scrollbar != null && (_ScrollbarVisibleOnTouchDown || _ScrollbarVisibleOnMove))
		{
			_Scrollbar.SetVisible(false);
		}
		
		enabled = false;
	}
	
	#endregion
	
	#region support functions
	
	/// <summary>
	/// Aligns all items in the list using the
	/// precalculated width and height values.
	/// </summary>
	protected virtual void InitItems()
	{
	}
	
	protected virtual void CheckIfScrollBackFromExtraDrag()
	{
		if (!IsScrollingItems)
        {
			if (m_fCurrentScroll < 0)
			{
				m_fSpeed = 0f;
				enabled = true;
				m_fDestinationScroll = 0f;
			}
			else if (m_fCurrentScroll > m_fMaxScroll)
			{
				m_fSpeed = 0f;
				m_fDestinationScroll = m_fMaxScroll;
				enabled = true;
			}
		}
		
	}
	
	#endregion
	
	//
	// IDScrollableList Methods
	//
	
	#region overriden event functions
	
	public override bool EvBtnDown(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		RaycastHit coRaycastHit;
		
		if (IsActive && !IsScrollingItems && _Collider.Raycast(coRay, out coRaycastHit, Mathf.Infinity))
		{
			m_nTouchID = nID;
			m_vLastMousePos = vPos;
			
			enabled = false;
			
			m_fDestinationScroll = m_fCurrentScroll;
			m_fTotalScroll = 0;
			m_vTotalDragDistance = Vector3.zero;
			m_vCurrentDragDistance = Vector2.zero;
			
			if (_Scrollbar != null && _ScrollbarVisibleOnTouchDown)
			{
				_Scrollbar.Visible = true;
			}
			
			if (EventTouchDown != null)
				EventTouchDown(this, nID, vPos, coCamera);
		}
		
		return m_nTouchID != INVALID_TOUCH;
	}
	
	public override bool EvBtnUp(Ray coRay, int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		if (m_nTouchID == nID)
		{
			m_nTouchID = INVALID_TOUCH;
			m_fTimeTorque = 0;
			m_fSpeed = Mathf.Clamp((m_fDestinationScroll - m_fCurrentScroll) * _SpeedMultiplier, -_MaxSpeed, _MaxSpeed);
			
			enabled = m_fSpeed != 0;
			
			m_vCurrentDragDistance = coCamera.ScreenToWorldPoint(vPos) - coCamera.ScreenToWorldPoint(m_vLastMousePos);
			m_vLastMousePos = vPos;
			
			m_vTotalDragDistance += m_vCurrentDragDistance;
			
			CheckIfScrollBackFromExtraDrag();
			
			if (_AutoFocus)
			{
				SetAutoFocus();
			}
			
			if (_Scrollbar != null && _ScrollbarVisibleOnTouchDown)
			{
				_Scrollbar.Visible = false;
			}
			
			if (EventTouchUp != null)
				EventTouchUp(this, nID, vPos, coCamera);
			
			return true;
		}
		
		return false;
	}
	
	public override bool EvBtnClick(int nID, Vector3 vPos, Camera coCamera, Action<TDialogComponent, int, Camera> performAction)
	{
		if (EventTouchClicked != null)
			EventTouchClicked(this, nID, vPos, coCamera);
		
		return base.EvBtnClick(nID, vPos, coCamera, performAction);
	}

	#endregion
	
	/// <summary>
	/// Scrolls the items instantly by the given f delta.
	/// </summary>
	/// <param name="fDelta">F delta.</param>
	public void ScrollItemsInstant(float fDelta)
	{
		if (!IsScrollingItems)
		{
			// Check for regular delta if out of bounds!
			if (m_fCurrentScroll + fDelta < 0f)
			{
				fDelta = -m_fCurrentScroll;
			}
			else if (m_fCurrentScroll + fDelta > m_fMaxScroll)
			{
				fDelta = m_fMaxScroll - m_fCurrentScroll;
			}
			
			MoveItems(fDelta);
		}
	}
	
	public virtual void ScrollItemsAnimated(float fDelta)
	{
		
	}
	
	/// <summary>
	/// Moves the items using a delta.
	/// </summary>
	/// <param name="fDelta">F delta.</param>
	protected virtual void MoveItems(float fDelta)
	{
		// Show scrollbar if wanted
		if (_Scrollbar != null && _ScrollbarVisibleOnMove)
		{
			_Scrollbar.Visible = m_fCurrentScroll != m_fDestinationScroll;
		}
		
	} 
	
	public virtual void SetScrollPosition(float fScrollPosition)
	{
		MoveItems(fScrollPosition - CurrentScroll);
	}

	/// <summary>
	/// Query if the list can still move up.
	/// </summary>
	/// <returns><c>true</c> if this instance can move up; otherwise, <c>false</c>.</returns>
	public bool CanMoveUp
	{
		get { return m_fCurrentScroll > 0; }
	}
	
	/// <summary>
	/// Query if the list can still move down.
	/// </summary>
	/// <returns><c>true</c> if this instance can move down; otherwise, <c>false</c>.</returns>
	public bool CanMoveDown
	{
		get { return m_fCurrentScroll < m_fMaxScroll; }
	}
	
	/// <summary>
	/// Sets the visibility of the scrollbar.
	/// </summary>
	/// <param name="bVisible">If set to <c>true</c> b visible.</param>
	public void SetScrollbarVisible(bool bVisible)
	{
		if (_Scrollbar != null)
		{
			_Scrollbar.SetVisible(bVisible);
		}
	}
	
	public bool ScrollbarVisible
	{
		get
		{
			if (_Scrollbar != null)
			{
				return _Scrollbar.Visible;
			}
			
			return false;
		}
		set
		{
			if (_Scrollbar != null)
			{
				_Scrollbar.Visible = value;
			}
		}
	}
	
	/// <summary>
	/// Adds the specified IDScrollableItem.
	/// </summary>
	/// <param name="pItem">P item.</param>
	public virtual void Add(IDScrollableItem pItem)
	{
		
	}
	
	/// <summary>
	/// Adds all items from the range.
	/// </summary>
	/// <param name="pItems">P items.</param>
	public virtual void AddRange(IDScrollableItem[] pItems)
	{
		
	}
	
	/// <summary>
	/// Removes the specified IDScrollableItem.
	/// </summary>
	/// <param name="pItem">P item.</param>
	public void Remove(IDScrollableItem pItem)
	{
		if (pItem != null && m_vItems.Contains(pItem))
		{
			RemoveAt(m_vItems.IndexOf(pItem));
		}
	}
	
	/// <summary>
	/// Removes the specified IDScrollableItem at the specified index.
	/// </summary>
	/// <param name="nIndex">N index.</param>
	public virtual void RemoveAt(int nIndex)
	{
		
	}
	
	/// <summary>
	/// Clears all items inside the list.
	/// </summary>
	public virtual void Clear()
	{
		if (m_vItems.Count > 0)
		{
			m_fCurrentScroll = 0;
			m_fDestinationScroll = 0;
			m_fSpeed = 0;
			m_fMaxScroll = 0;
			m_fTimeTorque = 0;
			m_fTotalScroll = 0;
			m_vTotalDragDistance = Vector3.zero;
			m_vCurrentDragDistance = Vector3.zero;

			m_nTouchID = INVALID_TOUCH;
			enabled = false;
			
			ScrollbarVisible = false;
			
			m_vItems.Clear();
		}
	}
	
	/// <summary>
	/// Sets the auto focus on the scrollable list using TopDown and Startslowing values.
	/// </summary>
	public virtual void SetAutoFocus()
	{
		
	}

	/// <summary>
	/// Focuses an item inside the scrollable list by moving the item to the center.
	/// </summary>
	/// <param name="nIndex">N index.</param>
	public virtual void SetFocusOnItem(int nIndex)
	{
		
	}

	/// <summary>
	/// Focuses an item inside the scrollable list by moving the item to the center using a lerp animation.
	/// </summary>
	/// <param name="nIndex">N index.</param>
	public virtual void SetAnimatedFocusOnItem(int nIndex)
	{		
	}
	
	/// <summary>
	/// Sets the focus on item.
	/// </summary>
	/// <param name="pItem">P item.</param>
	public void SetFocusOnItem(IDScrollableItem pItem)
	{
		if (pItem != null && m_vItems.Contains(pItem))
		{	
			SetFocusOnItem(m_vItems.IndexOf(pItem));
		}
	}
	
	//
	// Events
	//
	
	protected void FireEventItemAdded(IDScrollableItem pItem)
	{
		if (EventItemAdded != null)
			EventItemAdded(pItem);
	}
	
	protected void FireEventItemsAdded(IDScrollableItem[] pItems)
	{
		if (EventItemsAdded != null)
			EventItemsAdded(pItems);
	}
	
	protected void FireEventItemRemoved(IDScrollableItem pItem)
	{
		if (EventItemRemoved != null)
			EventItemRemoved(pItem);
	}
	
	protected void FireEventItemsMoved(float fDelta)
	{
		if (EventItemsMoved != null)
			EventItemsMoved(fDelta);
	}
	
	protected void FireEventTouchPressed(IDScrollableList pList, int nID, Vector3 vPos, Camera pCamera)
	{
		if (EventTouchPressed != null)
			EventTouchPressed(pList, nID, vPos, pCamera);
	}

	/// <summary>
	/// Moves to the bottom of the scroll list.
	/// </summary>
	public void MoveBottom()
	{
		m_fDestinationScroll = m_fMaxScroll;
		MoveItems(m_fDestinationScroll - m_fCurrentScroll);
	}

	/// <summary>
	/// Moves to the top of the scroll list.
	/// </summary>
	public void MoveTop()
	{
		MoveItems(-m_fCurrentScroll);
	}
}
