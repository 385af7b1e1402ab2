using UnityEngine;

/// <summary>
/// The camera that draws the dialogs (the GUI); DialogManager turns touches into rays through it.
/// It also owns the screen vignette. On a screen narrower than the GUI was laid out for,
/// ResizeViewport (on the same object) widens the camera and stores in NarrowScreenCameraOffset
/// how far the top and bottom edges moved, for the dialogs that align to the edges.
/// </summary>
public class GUICamera : TSingleton<GUICamera>
{
	public static Vector3 NarrowScreenCameraOffset = Vector3.zero;

	public Camera		_GUICamera;
	public GameObject	_Vignette;

	protected override void Awake()
	{
		base.Awake();

		if (this == singleton && _GUICamera == null)
		{
			_GUICamera = GetComponent<Camera>();
		}
	}

	/// <summary>
	/// Shows the vignette only where the quality setting draws one.
	/// </summary>
	public void ShowVignette(bool bShow)
	{
		if (_Vignette == null)
		{
			return;
		}

		bool bAllowed = QualityManager._Selected == null || QualityManager._Selected._RenderVignette;
		_Vignette.SetActive(bShow && bAllowed);
	}
}
