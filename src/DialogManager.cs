using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the scene's dialogs (TDialog) by name and which of them are open, and gives them the
/// input that GameInput hands over.
/// Registry: the dialogs under this object (inactive ones too), and active dialogs elsewhere in
/// the scene, are found when it wakes, at its start and whenever a name is not yet known. Each
/// dialog reports its showing, hiding and destruction through its EvDialog* hooks.
/// Open dialogs: a dialog is open from the moment it starts showing until it starts hiding, is
/// hidden or destroyed; one already visible when it is found counts as open. The last opened is
/// on top.
/// Input: a touch goes to the top dialog; it goes on to the dialog below only through a dialog
/// marked _IsTransparent. A modal dialog keeps the touch from the game as well. While the fade
/// screen covers the screen (or locks input) no dialog gets a touch or the back key.
/// Focus: the topmost open dialog that is not transparent has the focus (EvGotFocus/EvLostFocus)
/// and gets the back key and the pad's buttons.
/// </summary>
public class DialogManager : TSingleton<DialogManager>
{
	[Header("Default button sounds")]
	public AudioSource	_DefaultAudioSource;
	public AudioClip	_DefaultSfxOnTouchDownActive;
	public AudioClip	_DefaultSfxOnTouchUpActive;
	public AudioClip	_DefaultSfxOnTouchDownDisabled;
	public AudioClip	_DefaultSfxOnTouchUpDisabled;
	public AudioClip	_DefaultSfxOnTouchClick;
	public Vector2		_DefaultMinMaxPitch = Vector2.one;

	private Dictionary<string, TDialog>	m_vDialogs = new Dictionary<string, TDialog>();
	// Bottom first, top last.
	private List<TDialog>				m_vOpenedDialogs = new List<TDialog>();
	private TDialog						m_COFocusedDialog;

	public int NumOpenedDialogs
	{
		get
		{
			RemoveClosedDialogs();
			return m_vOpenedDialogs.Count;
		}
	}

	#region Unity Methods
	protected override void Awake()
	{
		base.Awake();

		if (this == singleton)
		{
			RegisterDialogs();
		}
	}

	protected override void SingletonStart()
	{
		base.SingletonStart();

		RegisterDialogs();
		UpdateFocus();
	}

	private void Update()
	{
		UpdateFocus();
	}

	protected override void OnDestroy()
	{
		if (this == singleton)
		{
			foreach (TDialog coDialog in m_vDialogs.Values)
			{
				if (coDialog != null)
				{
					Unhook(coDialog);
				}
			}
			m_vDialogs.Clear();
			m_vOpenedDialogs.Clear();
			m_COFocusedDialog = null;
		}

		base.OnDestroy();
	}
	#endregion

	#region Dialogs
	public TDialog GetDialog(string strName)
	{
		TDialog coDialog = FindDialog(strName);
		if (coDialog == null)
		{
			RegisterDialogs();
			coDialog = FindDialog(strName);
		}
		return coDialog;
	}

	public void ShowDialog(string strName)
	{
		TDialog coDialog = GetDialog(strName);
		if (coDialog == null)
		{
			Debug.LogWarning("DialogManager: no dialog " + strName);
			return;
		}
		coDialog.ShowDialog();
	}

	public void HideDialog(string strName)
	{
		TDialog coDialog = GetDialog(strName);
		if (coDialog == null)
		{
			Debug.LogWarning("DialogManager: no dialog " + strName);
			return;
		}
		coDialog.HideDialog();
	}

	private TDialog FindDialog(string strName)
	{
		TDialog coDialog;
		if (strName != null && m_vDialogs.TryGetValue(strName, out coDialog) && coDialog != null)
		{
			return coDialog;
		}
		return null;
	}

	private void RegisterDialogs()
	{
		foreach (TDialog coDialog in GetComponentsInChildren<TDialog>(true))
		{
			Register(coDialog);
		}
		foreach (TDialog coDialog in FindObjectsOfType<TDialog>())
		{
			Register(coDialog);
		}
	}

	// The first live dialog of a name is kept.
	private void Register(TDialog coDialog)
	{
		if (coDialog == null)
		{
			return;
		}

		TDialog coKnown;
		if (m_vDialogs.TryGetValue(coDialog.name, out coKnown) && coKnown != null)
		{
			return;
		}

		m_vDialogs[coDialog.name] = coDialog;
		coDialog.EvDialogStartShowing	+= EvDialogStartShowing;
		coDialog.EvDialogEndShowing		+= EvDialogEndShowing;
		coDialog.EvDialogStartHiding	+= EvDialogClosed;
		coDialog.EvDialogEndHiding		+= EvDialogClosed;
		coDialog.EvDialogDestroyed		+= EvDialogDestroyed;

		if (coDialog.Visible && !m_vOpenedDialogs.Contains(coDialog))
		{
			m_vOpenedDialogs.Add(coDialog);
		}
	}

	private void Unhook(TDialog coDialog)
	{
		coDialog.EvDialogStartShowing	-= EvDialogStartShowing;
		coDialog.EvDialogEndShowing		-= EvDialogEndShowing;
		coDialog.EvDialogStartHiding	-= EvDialogClosed;
		coDialog.EvDialogEndHiding		-= EvDialogClosed;
		coDialog.EvDialogDestroyed		-= EvDialogDestroyed;
	}

	// Shown again, a dialog moves to the top.
	private void EvDialogStartShowing(string strName)
	{
		TDialog coDialog = FindDialog(strName);
		if (coDialog != null)
		{
			m_vOpenedDialogs.Remove(coDialog);
			m_vOpenedDialogs.Add(coDialog);
		}
	}

	// For dialogs made visible without ShowDialog.
	private void EvDialogEndShowing(string strName)
	{
		TDialog coDialog = FindDialog(strName);
		if (coDialog != null && !m_vOpenedDialogs.Contains(coDialog))
		{
			m_vOpenedDialogs.Add(coDialog);
		}
	}

	private void EvDialogClosed(string strName)
	{
		TDialog coDialog = FindDialog(strName);
		if (coDialog != null)
		{
			m_vOpenedDialogs.Remove(coDialog);
		}
	}

	private void EvDialogDestroyed(string strName)
	{
		TDialog coDialog;
		if (m_vDialogs.TryGetValue(strName, out coDialog))
		{
			m_vOpenedDialogs.Remove(coDialog);
			Unhook(coDialog);
			m_vDialogs.Remove(strName);
		}
	}

	// Drops destroyed dialogs and those hidden without telling (deactivated, faded out).
	private void RemoveClosedDialogs()
	{
		m_vOpenedDialogs.RemoveAll(coDialog => coDialog == null || !coDialog.Visible);
	}

	private TDialog GetFocusTarget()
	{
		RemoveClosedDialogs();
		for (int i = m_vOpenedDialogs.Count - 1; i >= 0; --i)
		{
			if (!m_vOpenedDialogs[i]._IsTransparent)
			{
				return m_vOpenedDialogs[i];
			}
		}
		return m_vOpenedDialogs.Count > 0 ? m_vOpenedDialogs[m_vOpenedDialogs.Count - 1] : null;
	}

	private void UpdateFocus()
	{
		TDialog coTarget = GetFocusTarget();
		if (ReferenceEquals(coTarget, m_COFocusedDialog))
		{
			return;
		}

		TDialog coOld = m_COFocusedDialog;
		m_COFocusedDialog = coTarget;

		// A dialog's pad controller (GamePadGUIController) hears the pad while its dialog has the focus.
		if (coOld != null)
		{
			coOld.EvLostFocus();
			GamePadGUIController coPad = coOld.GetComponent<GamePadGUIController>();
			if (coPad != null)
			{
				coPad.EvLostFocus();
			}
		}
		if (coTarget != null)
		{
			coTarget.EvGotFocus();
			GamePadGUIController coPad = coTarget.GetComponent<GamePadGUIController>();
			if (coPad != null)
			{
				coPad.EvGotFocus();
			}
		}
	}

	// Top first.
	private TDialog[] GetOpenedDialogsFromTop()
	{
		RemoveClosedDialogs();
		TDialog[] vDialogs = m_vOpenedDialogs.ToArray();
		System.Array.Reverse(vDialogs);
		return vDialogs;
	}
	#endregion

	#region Input
	// Touches are given in screen space of the GUI camera.
	private Camera InputCamera
	{
		get
		{
			Camera coCamera = null;
			if (TSingleton<GUICamera>.IsSingletonCreated)
			{
				coCamera = TSingleton<GUICamera>.singleton._GUICamera;
			}
			if (coCamera == null)
			{
				coCamera = Camera.main;
			}
			return coCamera;
		}
	}

	private bool IsInputLockedByFade
	{
		get
		{
			if (!TSingleton<FadeScreen>.IsSingletonCreated)
			{
				return false;
			}
			FadeScreen coFade = TSingleton<FadeScreen>.singleton;
			return coFade.Visible || coFade.LockInput;
		}
	}

	/// <summary>
	/// Returns true when the touch was taken (by a dialog's component, a modal dialog or the fade
	/// screen); GameInput then raises no touch-down event for the game.
	/// </summary>
	public bool EvMouseButtonDown(int nID, Vector3 vPos)
	{
		if (!isActiveAndEnabled)
		{
			return false;
		}
		if (IsInputLockedByFade)
		{
			return true;
		}

		Camera coCamera = InputCamera;
		if (coCamera == null)
		{
			return false;
		}

		foreach (TDialog coDialog in GetOpenedDialogsFromTop())
		{
			if (coDialog == null)
			{
				continue;
			}
			if (coDialog.EvMouseButtonDown(nID, vPos, coCamera) || coDialog.IsModal)
			{
				return true;
			}
			if (!coDialog._IsTransparent)
			{
				break;
			}
		}
		return false;
	}

	// A held touch, every frame, along the same path as the touch down.
	public void EvMouseButton(int nID, Vector3 vPos)
	{
		if (!isActiveAndEnabled || IsInputLockedByFade)
		{
			return;
		}

		Camera coCamera = InputCamera;
		if (coCamera == null)
		{
			return;
		}

		foreach (TDialog coDialog in GetOpenedDialogsFromTop())
		{
			if (coDialog == null)
			{
				continue;
			}
			coDialog.EvMouseButton(nID, vPos, coCamera);
			if (coDialog.IsModal || !coDialog._IsTransparent)
			{
				break;
			}
		}
	}

	/// <summary>
	/// The click goes first (components still know their touch then), to the open dialogs from the
	/// top until one takes it; then every open dialog gets the release, so that each pressed
	/// component lets go of its touch.
	/// </summary>
	public void EvMouseButtonUp(int nID, Vector3 vPos, bool bClicked)
	{
		if (!isActiveAndEnabled)
		{
			return;
		}

		Camera coCamera = InputCamera;
		if (coCamera == null)
		{
			return;
		}

		TDialog[] vDialogs = GetOpenedDialogsFromTop();

		if (bClicked && !IsInputLockedByFade)
		{
			foreach (TDialog coDialog in vDialogs)
			{
				if (coDialog != null && coDialog.EvMouseClick(nID, vPos, coCamera))
				{
					break;
				}
			}
		}

		foreach (TDialog coDialog in vDialogs)
		{
			if (coDialog != null)
			{
				coDialog.EvMouseButtonUp(nID, vPos, coCamera);
			}
		}
	}

	public void EvKeyBackPressed()
	{
		if (!isActiveAndEnabled || IsInputLockedByFade)
		{
			return;
		}

		TDialog coDialog = GetFocusTarget();
		if (coDialog != null)
		{
			coDialog.EvKeyESCPressed();
		}
	}

	// A pad button goes to the dialog with the focus, as the back key does.
	public void EvGamePadButtonPressed(GameInput.EGamePadButton eButton)
	{
		TDialog coDialog = isActiveAndEnabled && !IsInputLockedByFade ? GetFocusTarget() : null;
		if (coDialog != null)
		{
			coDialog.EvGamePadButtonPressed(eButton);
		}
	}

	public void EvGamePadButtonReleased(GameInput.EGamePadButton eButton)
	{
		TDialog coDialog = isActiveAndEnabled ? GetFocusTarget() : null;
		if (coDialog != null)
		{
			coDialog.EvGamePadButtonReleased(eButton);
		}
	}
	#endregion

	#region Sounds
	public void PlayDefaultSfxOnTouchDown()
	{
		if (_DefaultAudioSource && _DefaultSfxOnTouchDownActive)
		{
			_DefaultAudioSource.clip = _DefaultSfxOnTouchDownActive;
			_DefaultAudioSource.volume = GameSettings.SfxVolume;
			_DefaultAudioSource.pitch = Random.Range(_DefaultMinMaxPitch.x, _DefaultMinMaxPitch.y);
			_DefaultAudioSource.Play();
		}
	}
	#endregion
}
