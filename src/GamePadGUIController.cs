/*
 * Lets a gamepad drive a dialog's GUI, which is split into groups of components: D-pad left/right
 * moves between active components inside the current group, up/down moves between groups, and A
 * presses. Input handlers are attached only while the dialog has focus and are removed on losing
 * focus or on destroy. After every press the controller compares the group's selected component
 * with the one it last highlighted and moves the highlight. In groups with _AutoBtnDown, a newly
 * highlighted component is also reported to the owning TDialog.
 */
using UnityEngine;
using System;

public class GamePadGUIController : MonoBehaviour
{
	[Serializable]
	public class DialogComponentsGroup
	{
		public string _Name;
		public TDialogComponent[] _Components;
		public bool _AutoBtnDown; //If we enter that group, should we simulate a Click on the selected component?

		public int _DefaultComponent;

		private int m_nSelectedComponent;
		public int SelectedComponentIdx
		{
			get {return m_nSelectedComponent;}
			set 
			{
				// The index is clamped before use, e.g. setting 7 on a three-component group
				// stores 2.
				m_nSelectedComponent = Mathf.Clamp(value, 0, _Components.Length-1);
				m_SelectedComponent = _Components[m_nSelectedComponent];
			}
		}

		private TDialogComponent m_SelectedComponent;
		public TDialogComponent SelectedComponent
		{
			get { return m_SelectedComponent; }
		}

		public void Next()
		{
			// Stops at the first non-null active component after the current one. If none is found
			// the selection stays, so there is no wrap-around.
			for (int i=m_nSelectedComponent+1;i<_Components.Length; i++)
			{
				if (_Components[i] != null && _Components[i].IsActive )
				{
					SelectedComponentIdx = i;
					break;
				}
			}
		}

		public void Prev()
		{
			for (int i=m_nSelectedComponent-1;i>=0; i--)
			{
				if (_Components[i] != null && _Components[i].IsActive )
				{
					SelectedComponentIdx = i;
					break;
				}
			}
		}

		/// <summary>
		/// A group counts as active only if one of its components is both active and visible. Group
		/// navigation skips groups that fail this.
		/// </summary>
		public bool IsActive()
		{
			bool bIsActive = false;
			for (int i=0;i<_Components.Length; i++)
			{
				if (_Components[i] != null && _Components[i].IsActive  && _Components[i].Visible)
				{
					bIsActive = true;
					break;
				}
			}
			return bIsActive;
		}

		public void Init()
		{
			// Going through the setter also caches the component reference that SelectedComponent
			// returns.
			SelectedComponentIdx = _DefaultComponent;
		}
	}

	public DialogComponentsGroup[] _ComponentGroups;
	public int _DefaultGroup;

	private int m_nSelectedGroup;
	public int SelectedGroup
	{
		get {return m_nSelectedGroup;}
		set 
		{
			m_nSelectedGroup = Mathf.Clamp(value, 0, _ComponentGroups.Length-1);
			m_SelectedGroup = _ComponentGroups[m_nSelectedGroup];
		}
	}

	private DialogComponentsGroup m_SelectedGroup;
	private TDialogComponent m_ActiveComponent;

	public TButton _BtnStart;

	private TDialog m_coDialog;
	private ButtonStartGame m_BtnStartGame;


	void Awake()
	{
		if (_BtnStart != null)
		{
			m_BtnStartGame = _BtnStart.GetComponent<ButtonStartGame>();
		}


		m_coDialog = GetComponent<TDialog>();
		// Must run before any button event, because EvGamePadButtonPressed dereferences
		// m_SelectedGroup.
		SelectedGroup = _DefaultGroup;
		for (int i=0;i<_ComponentGroups.Length; i++)
		{
			_ComponentGroups[i].Init();
		}
	}

	void OnDestroy()
	{
		// Removing a handler that was never added leaves a C# event unchanged, so this is fine
		// even if focus never arrived.
		UnregisterInputEvents();
	}
	
	public void EvGotFocus()
	{
		RegisterInputEvents();
	}
	
	public void EvLostFocus()
	{
		UnregisterInputEvents();
	}

	void EvGamePadButtonPressed(GameInput.EGamePadButton eButton)
	{
		switch (eButton)
		{
		case GameInput.EGamePadButton.DPadLeft:
			m_SelectedGroup.Prev();
			break;
		case GameInput.EGamePadButton.DPadRight:
			m_SelectedGroup.Next();
			break;
		case GameInput.EGamePadButton.DPadUp:
			PrevGroup();
			break;
		case GameInput.EGamePadButton.DPadDown:
			NextGroup();
			break;
		case GameInput.EGamePadButton.ButtonA:
			OnPressed();
			break;
		}


		// m_ActiveComponent starts null, so the first press highlights the group's selected
		// component.
		if (m_ActiveComponent != m_SelectedGroup.SelectedComponent)
		{
			if (m_ActiveComponent != null)
			{
				m_ActiveComponent.EvGamePadSelected(false);
			}
			m_ActiveComponent = m_SelectedGroup.SelectedComponent;
			if (m_ActiveComponent != null)
			{
				m_ActiveComponent.EvGamePadSelected(true);
				if (m_SelectedGroup._AutoBtnDown)
				{
					m_coDialog.EvGamePadGUIButtonSelected(m_ActiveComponent);
				}
			}
		}

	}

	void EvGamePadButtonReleased(GameInput.EGamePadButton eButton)
	{
	}

	#region Private Implementaion

	void RegisterInputEvents()
	{
		GameInput.EventGamePadButtonPressed += EvGamePadButtonPressed;
		GameInput.EventGamePadButtonReleased += EvGamePadButtonReleased;
	}
	
	void UnregisterInputEvents()
	{
		GameInput.EventGamePadButtonPressed -= EvGamePadButtonPressed;
		GameInput.EventGamePadButtonReleased -= EvGamePadButtonReleased;
	}

	void PrevGroup()
	{
		// Searches upward for the nearest active group. The group's own component selection is
		// kept.
		for (int i=m_nSelectedGroup-1;i>=0; i--)
		{
			if (_ComponentGroups[i] != null && _ComponentGroups[i].IsActive() )
			{
				SelectedGroup = i;
				break;
			}
		}
	}
	
	void NextGroup()
	{
		for (int i=m_nSelectedGroup+1;i<_ComponentGroups.Length; i++)
		{
			if (_ComponentGroups[i] != null && _ComponentGroups[i].IsActive() )
			{
				SelectedGroup = i;
				break;
			}
		}
	}

	
	void OnPressed()
	{
		// In _AutoBtnDown groups, or when the start button is highlighted, A presses the start
		// button instead. A ButtonStartGame must also be in the ACTIVE state.
		if (m_SelectedGroup._AutoBtnDown || m_ActiveComponent == _BtnStart)
		{
			if (m_BtnStartGame != null)
			{
				if (m_BtnStartGame.IsActive && m_BtnStartGame.State == ButtonStartGame.EState.ACTIVE)
				{
					m_coDialog.EvGamePadGUIButtonSelected(m_BtnStartGame);
				}
			}
			else if (_BtnStart != null && _BtnStart.IsActive)
			{
				m_coDialog.EvGamePadGUIButtonSelected(_BtnStart);
			}
		}
		else if (m_ActiveComponent != null && m_ActiveComponent.IsActive)
		{
			m_coDialog.EvGamePadGUIButtonSelected(m_ActiveComponent);
		}
	}
	#endregion
}
