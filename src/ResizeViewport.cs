/*
 * Adapts a camera to screens narrower than a 0.5425 width-to-height ratio by widening its
 * orthographic size or field of view by the ratio shortfall, and publishes the resulting height
 * multiplier and camera offset as static values. It also holds a lazily built background clear
 * camera and a viewport-rect helper.
 */
using UnityEngine;

public class ResizeViewport : MonoBehaviour
{
	public bool	_PerspCameraFovScale = true;

	static private Camera m_coClearCamera;
	private Vector3 m_vCameraOffset;
	public Vector3 CameraOffset
	{
		get { return m_vCameraOffset; }
	}

	private Camera m_coCamera;
	private Camera CoCamera
	{
		get {
			if (m_coCamera == null)
			{
				m_coCamera = GetComponent<Camera>();
			}
			return m_coCamera;
		}
	}

	static private bool ms_bIphoneX;
	static public bool IsIphoneX
	{
		get { return ms_bIphoneX; }
	}


	static private float m_fHeightMultiplier = 1.0f;
	static public float HeightMultiplier
	{
		get { return m_fHeightMultiplier; }
	}

	/// <summary>
	/// Built once on first access and kept across scene loads; a culling mask of 0 and depth -100
	/// make it draw nothing but clear the screen to dark grey before other cameras.
	/// </summary>
	static private Camera CoClearCamera
	{
		get {
			if(m_coClearCamera == null)
			{
				GameObject obj = new GameObject();
				DontDestroyOnLoad(obj);

				m_coClearCamera = obj.AddComponent<Camera>();
				m_coClearCamera.backgroundColor = new Color(0.1f, 0.1f, 0.1f);
				m_coClearCamera.cullingMask = 0;
				m_coClearCamera.depth = -100;
				m_coClearCamera.clearFlags = CameraClearFlags.SolidColor;
				m_coClearCamera.name = "cameraClear";
			}
			return m_coClearCamera;
		}
	}

	static public float Width
	{
		get { return ScreenManager.Width; }
	}
	static public float Right
	{
		get { return ScreenManager.Width; }
	}
	static public float Left
	{
		get { return 0; }
	}

	void Awake()
	{
		float aspect = (float)Screen.width/(float)Screen.height;
		if( aspect < 0.542500f)
		{
			// E.g. 1080×2340 gives aspect 0.4615 and multi ≈ 1.175, so an orthographic size of 5
			// becomes about 5.88, and off moves about 0.88 along the camera's up axis.
			float multi = 0.542500f / aspect;
			m_fHeightMultiplier = multi;
			Vector3 off = CoCamera.transform.up * CoCamera.orthographicSize * (multi - 1.0f);
			float fVignetteOffset = 1.5f;
			ms_bIphoneX = true;
			{
				fVignetteOffset = 2.0f;
				ms_bIphoneX = false;
			}
			m_vCameraOffset = fVignetteOffset * off;

			GUICamera guiCamera = GetComponent<GUICamera>();
			if (guiCamera != null)
			{
				GUICamera.NarrowScreenCameraOffset = m_vCameraOffset;
				if (guiCamera._Vignette != null)
				{
					guiCamera._Vignette.transform.localScale *= multi;
				}
			}

			if (CoCamera.orthographic)
			{
				CoCamera.orthographicSize *= multi;
			}
			else
			{
				if (_PerspCameraFovScale)
				{
					CoCamera.fieldOfView *= multi;
				}
			}
		}
		else
		{
			m_fHeightMultiplier = 1.0f;
		}
	}

	void ReduceViewport()
	{
		if (CoCamera)
		{
			float nLeft = Left / (float)Screen.width;
			float nWidth = (Width) / (float)Screen.width;
			CoCamera.rect = new Rect(nLeft, 0, nWidth, 1);
		}
	}
}
