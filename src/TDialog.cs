/*
 * Base Unity dialog that takes pointer and gamepad input from outside and hands it to its
 * TDialogComponent children. It shows or hides itself either through an attached DialogInOut
 * transition or by switching its GameObject on and off. Pointer events become a camera ray and
 * walk _Components in array order; a component with _LockInput ends the walk once it handles the
 * event. Components report presses back through the ButtonPressed callback, which subclasses
 * override to act by button name. Awake hooks the transition's end events and each component's
 * focus request, and AddComponents gives components added later the same focus hook.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static GameInput;

public class TDialog : MonoBehaviour
{
	[Header("Base Settings")]
	public DialogInOut		_DialogInOut;
	[ArrayPrettyIndexer(1, "Component")]
	public TDialogComponent[]	_Components;
	
	public enum EButtonType{
		YES,
		NO
	}
	
	public Transform _Background;
	/// <summary>
	/// When set, showing calls ScreenManager.SetLowResolution(false) instead of SetFullResolution.
	/// </summary>
	public bool _ScaleScreenSize;
	/// <summary>
	/// Read by _EvPreEndHiding, and only takes effect when a DialogInOut is attached.
	/// </summary>
	public bool _ScaleScreenSizeOnHide;
	
	public Action<string> EvDialogStartShowing;
	public Action<string> EvDialogEndShowing;
	public Action<string> EvDialogStartHiding;
	public Action<string> EvDialogEndHiding;
	public Action<string> EvDialogDestroyed;
	
	public bool IsModal { get { return _IsModal; } set { _IsModal = value; } }
	
	public bool _IsModal;
	public bool _IsTransparent;
	
	public virtual bool Visible 
	{ 
		// With a transition attached, visibility is whatever DialogInOut reports, not the
		// GameObject's active state.
		get { return _DialogInOut ? _DialogInOut.Visible : gameObject.activeSelf; } 
		private set 
		{
			// Without a transition the GameObject itself is switched here, before the end event
			// below fires.
			if(_DialogInOut == null)
				 gameObject.SetActive(value); 
			
			if(value)
			{
				// The resolution is switched only when showing; hiding leaves it to
				// _EvPreEndHiding.
				if(_ScaleScreenSize) ScreenManager.SetLowResolution(false);
				else ScreenManager.SetFullResolution();
			}
			if(_DialogInOut)
			{
				// it has dialog in-out, than enable-disable handling will handle it & others fire the event in this script.
				_DialogInOut.Visible = value; 
			}
			else 
			{
				// With no transition nothing animates, so the end event is raised right away.
				if(value) 
					EvEndShowing(); 
				else 
					EvEndHiding();
			}
		}
	}
	public virtual bool IsActive	{ 
		get { return _DialogInOut ? _DialogInOut.IsActive : gameObject.activeSelf; } 
	}
	/// <summary>
	/// Base dialogs never report dragging and ignore writes.
	/// </summary>
	public virtual bool	IsDraging	{ get {	return	false; }	set {}	}
	
	
	public virtual  void Awake()
	{
		if(_DialogInOut)
		{
			// The handlers are virtual, so subclass overrides receive these transition events.
			_DialogInOut._EvEndHiding		+=	new Action(EvEndHiding);
			_DialogInOut._EvEndShowing		+=	new Action(EvEndShowing);
			_DialogInOut._EvPreEndHiding	+=	new Action(_EvPreEndHiding);
		}
			
		// Routes every component's focus request to GamePadSetFocus. _Components must be non-null
		// here or Awake throws.
		for(int x = 0; x < _Components.Length; ++x)
			_Components[x].EvSelectNextComponent += GamePadSetFocus;
	}

	protected virtual void Start()
	{}
	
	protected virtual bool CheckMouseBtnDown(int nID, Vector3 vPos, Camera coCamera)
	{
		bool	bEventFired = false;
		
		// Presses are ignored while the dialog is not active.
		if(IsActive)
		{
			Ray	coRay	=	coCamera.ScreenPointToRay(vPos);
			
			for(int x=0; x<_Components.Length; ++x )				
			{
				// Components are tried in array order. Example: with [A, B, C], if B handles the
				// press and has _LockInput set, C never sees it and the method returns true.
				if(_Components[x].EvBtnDown(coRay, nID, vPos, coCamera, ButtonPressed))	
				{	
					bEventFired	=	true;
					
					if(_Components[x]._LockInput)
  					{
  						return true;
 					}
 				}
			}
			
 		}
		
		return	bEventFired;
 	}

	/// <summary>
	/// Hands a held pointer to every component as one InputData value, with no lock check, and
	/// returns -1 whatever the components do.
	/// </summary>
	protected virtual int CheckMouseBtn(int nID, Vector3 vPos, Camera coCamera)
	{
		TDialog.InputData data;
		
		data.coRay		= coCamera.ScreenPointToRay(vPos);
		data.nID		= nID;
		data.vPos 		= vPos;
		data.coCamera	= coCamera;
		data.coDialog	= this;
		
		for (int x = 0; x < _Components.Length; ++x) 
		{
			_Components[x].EvBtn(data);
		}

		
		return	-1;
	}
	
 	protected virtual bool CheckMouseBtnUp(int nID, Vector3 vPos, Camera coCamera)
	{
		bool	bEventFired = false;
		
		// Unlike the press path there is no IsActive check, so a release reaches the components
		// even when the dialog is inactive.
		Ray		coRay	=	coCamera.ScreenPointToRay(vPos);      
		
		for(int x=0; x<_Components.Length; ++x )				
		{
			if( _Components[x].EvBtnUp(coRay, nID, vPos, coCamera, ButtonPressed) )
			{									
				bEventFired	=	true;
					
				if(_Components[x]._LockInput)
 					{
 						return true;
 					}
 				}
		}
		
		return	bEventFired;
 	}
	
 	protected virtual int CheckMouseClicked(int nID, Vector3 vPos, Camera coCamera)
	{
		// Result is the index of the first component that claims the click, or -1 when none does
		// or the array is empty.
		int	nBtnPressed	=	-1;
		
		for(int x=0; x<_Components.Length; ++x )				
		{
			if(_Components[x].EvBtnClick(nID, vPos, coCamera, ButtonPressed))	
				return	x;
		}
		
		return	nBtnPressed;
 	}
	
 	
 	public virtual bool EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
	{
		return	CheckMouseBtnDown(nID, vPos, coCamera);
 	}
 	
 	public virtual bool EvMouseClick(int nID, Vector3 vPos, Camera coCamera)
	{
		// True when any component claimed the click.
		return	CheckMouseClicked(nID, vPos, coCamera) != -1;
 	}

 	public virtual void	EvMouseButtonUp(int nID, Vector3 vPos, Camera coCamera)
	{
		CheckMouseBtnUp(nID, vPos, coCamera);
	}
	
	public virtual void	EvMouseButton(int nID, Vector3 vPos, Camera coCamera)
	{
		CheckMouseBtn(nID, vPos, coCamera);
	}

	public virtual void	EvGotFocus()
	{}
	public virtual void	EvLostFocus()
	{}

	public virtual void	EvKeyESCPressed()
	{
		// Base handling only plays the default touch sound through DialogManager.
		DialogManager.singleton.PlayDefaultSfxOnTouchDown();
	}
	public virtual void	EvKeyNextPressed()
	{}

	public virtual void	EvEndShowing()
	{
		if(EvDialogEndShowing != null)
			EvDialogEndShowing(name);
	}

	public virtual void	_EvPreEndHiding()
	{
		// It is probable that no `EvEndHiding()` event will be called
		// because deactivated GameObject don't update/animate 
 		if(_DialogInOut && _ScaleScreenSizeOnHide)
		{
			ScreenManager.SetLowResolution(false);
		}
	}
	
	public virtual void	EvEndHiding()
	{
		if(EvDialogEndHiding != null)
			EvDialogEndHiding(name);
	}

	
	/// <summary>
	/// Passed to components as their press callback. The base switch does nothing for any name, so
	/// subclasses override it to act on button names.
	/// </summary>
	protected virtual void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		string	strButtonName	=	coDialogComponent.name;

		switch(strButtonName)
		{
		case "BtnHideDialog":
			break;

		default:
			break;
		}
	}

	public void EvGamePadGUIButtonSelected(TDialogComponent coDialogComponent)
	{
		// The component performs its own press and reports back through ButtonPressed.
		coDialogComponent.EvGamePadBtnDown(ButtonPressed);
	}
	
	public virtual void EvGamePadButtonPressed(GameInput.EGamePadButton eButton)
	{
		// Gamepad buttons go only to the focused component; with no focus they are dropped.
		if(m_COSelectedDialogComponent != null)
			m_COSelectedDialogComponent.EvGamePadButtonPressed(eButton, ButtonPressed);
	}

	/// <summary>
	/// Component that holds gamepad focus; null when none does.
	/// </summary>
	protected TDialogComponent m_COSelectedDialogComponent;	
	public void GamePadSetFocus(TDialogComponent coSelected)
	{
		// The old focus is cleared before the new one is set, so at most one component shows as
		// selected. Passing null clears focus.
		if(m_COSelectedDialogComponent != null)
			m_COSelectedDialogComponent.EvGamePadSelected(false);
		m_COSelectedDialogComponent = coSelected;
		if(coSelected != null)
			coSelected.EvGamePadSelected(true);
	}
	
	public virtual void EvGamePadButtonReleased(GameInput.EGamePadButton eButton)
	{}
	
	public virtual void OnDestroy()
	{
		if(EvDialogDestroyed != null)
		{
			EvDialogDestroyed(this.name);
		}
	}
	
	protected virtual	void	SetButtonsVisible(bool bVisible)
	{
		for(int a=0; a<_Components.Length; ++a)
			_Components[a].Visible	=	bVisible;
	}
	
	public TDialogComponent		GetDialogComponent(string strName)
	{
		// Linear search by GameObject name that returns the first match, or null when nothing
		// matches.
		for(int a=0; a<_Components.Length; ++a)
		{
			if(_Components[a].name==strName)
				return _Components[a];
		}
		return	null;
	}
	
	private void SetVisible(bool bVisible)
	{
		// Immediate path: it calls DialogInOut.SetVisible rather than the Visible property, and
		// unlike the Visible setter it switches no resolution.
		if(_DialogInOut)
		{
			_DialogInOut.SetVisible(bVisible);
		}
		else 
		{
			gameObject.SetActive(bVisible);
			
			if(bVisible) 
				EvEndShowing(); 
			else 
				EvEndHiding();
		}
	}
	
	//show/hide with animation/transition
	public virtual void ShowDialog()
	{
		if(EvDialogStartShowing != null) EvDialogStartShowing(name);
		// Goes through the Visible setter, which switches the resolution and starts the
		// DialogInOut transition.
		Visible = true;
	}
	
	public virtual void ShowDialogNow()
	{
		if(EvDialogStartShowing != null) EvDialogStartShowing(name);
		// Skips the resolution switch that the Visible setter performs.
		SetVisible(true);
	}
	
	public virtual void HideDialog()
	{
		if(EvDialogStartHiding != null) EvDialogStartHiding(name);
		Visible = false;
	}
	
	public virtual void HideDialogNow()
	{
		if(EvDialogStartHiding != null) EvDialogStartHiding(name);
		SetVisible(false);
	}

	public virtual void SetGamePadSetFocus(TDialogComponent coSelected)
	{
	}
	
	public void AddComponents(params TDialogComponent[] newComponents)
	{
		// New components get the focus hook before merging, matching the ones wired in Awake.
		for(int i = 0; i < newComponents.Length; i++)
		{
			newComponents[i].EvSelectNextComponent += GamePadSetFocus;
		}
		
		// An array cannot grow, so a list copy is rebuilt into a new _Components array. Anyone
		// still holding the old array keeps the old contents.
		List<TDialogComponent> aComponentList = new List<TDialogComponent>(_Components);
		
		aComponentList.AddRange(newComponents);
		
		_Components = aComponentList.ToArray();
	}
	
	public void AddComponents(TDialogComponent[] newComponents, int nIndex)
	{
		for(int i = 0; i < newComponents.Length; i++)
		{
			newComponents[i].EvSelectNextComponent += GamePadSetFocus;
		}
		
		List<TDialogComponent> aComponentList = new List<TDialogComponent>(_Components);
		
		// nIndex must lie between 0 and _Components.Length; List.InsertRange throws
		// ArgumentOutOfRangeException otherwise.
		aComponentList.InsertRange(nIndex, newComponents);
		
		_Components = aComponentList.ToArray();
	}
	
	public void RemoveComponents(TDialogComponent[] remComponents)
	{
		List<TDialogComponent> aComponentList = new List<TDialogComponent>(_Components);
		
		for(int i = 0; i < remComponents.Length; i++)
		{
			// Each listed entry removes only its first occurrence; entries not present are
			// skipped.
			if(aComponentList.Contains(remComponents[i]))
			{
				aComponentList.Remove(remComponents[i]);
			}
		}
		
		_Components = aComponentList.ToArray();
	}

	[ContextMenu("Set Components")]
	public void SetComponents()
	{
		// Runs from the inspector context menu. By default GetComponentsInChildren covers this
		// GameObject and its active children only, and the new array gets no focus hooks.
		List<TDialogComponent>	aCompList = new List<TDialogComponent>(GetComponentsInChildren<TDialogComponent>());
		_Components = aCompList.ToArray();
	}
	
	/// <summary>
	/// Snapshot of one pointer event, passed by value to each component's EvBtn.
	/// </summary>
	public struct InputData
	{
		public Ray		coRay;
		public int		nID;
		public Vector3 	vPos;
		public Camera	coCamera;
		public TDialog	coDialog;
	}
}
