/*
 * Runs the scrolling camera rig: Awake fits the view to the screen shape, copies the main camera's
 * lens settings to the bullets and cube-font cameras, captures frustum planes and subscribes to
 * stage, player, intro and resolution events. Each Update moves the rig forward at CurrentSpeed,
 * eases that speed along _ScrollSpeedChange toward a target set by the event handlers, follows the
 * player sideways (or turns the rig in bonus stages), and rebuilds the AABB box. The visibility
 * and box queries read the planes captured in Awake and the box from the last Update. The static
 * members hold the values from the most recent Awake.
 */
using System;
using UnityEngine;
public class GameCamera : MonoBehaviour
{
	public static event Action<bool> EventGameCameraEnabled;

	public static GameCamera singleton;

	[Header("Cameras")]
	public Camera _MainCamera;

	public Camera _BulletsCamera;

	public Camera _CubeFontsCamera;

	public Transform _Pivot;

	[Header("Vertical Scroll")]
	public float Speed;

	public float _IntroStartSpeed = 4f;

	public float _IntroSmoothTime = 3f;

	public float _StageStartSpeed = 4f;

	public float _StageStartSmoothTime = 3f;

	public float _GameOverSpeed;

	public float _GameOverSmoothTime = 1f;

	public AnimationCurve _ScrollSpeedChange;

	public float _SpeedUpMultiplier = 2f;

	public float _SpeedUpSmoothTime = 0.25f;

	public float LevelWidth;

	[Header("AABB Bounds")]
	public Vector3 offset = new Vector3(0f, 0f, 2f);

	public Vector3 range = new Vector3(7.5f, 2.5f, 6f);

	[Header("Horizontal Scroll")]
	public float _HScrollMinMargin = 0.25f;

	public float _HScrollMaxMargin = 1f;

	public float _HScrollMinSmoothTime = 0.15f;

	public float _HScrollMaxSmoothTime = 0.4f;

	[Header("Clouds")]
	public GameObject _StartChmuryPrefab;

	public Vector3 _StartCloudsOffset;

	/// <summary>
	/// Integer progress along z, set by DistanceToFastPos on every Update.
	/// </summary>
	protected int m_nFastPos;

	/// <summary>
	/// Up to four planes captured once in Awake; queries shift the point by the rig's travel since
	/// then rather than recomputing the planes.
	/// </summary>
	private Plane[] frustrumPlanes;

	/// <summary>
	/// The first two captured planes whose normals point mostly along z.
	/// </summary>
	private Plane[] wideFrustrumPlanes;

	/// <summary>
	/// Rig z when the planes were captured.
	/// </summary>
	private float frustrumOffset;

	private static Transform mainCameraTransform;

	/// <summary>
	/// Scale for the depth-based offsets in GetFastPosOffset and GetFastPosWaterOffset, set at the
	/// end of Awake.
	/// </summary>
	private static float m_fFastPosAlpha;

	/// <summary>
	/// Forward scroll velocity from the last scrolling frame; it leaves out m_fScrollSpeedUp.
	/// </summary>
	private static Vector3 m_vScrollSpeed;

	private float m_fCurrentSpeed;

	/// <summary>
	/// Difficulty scroll multiplier, set when the game starts.
	/// </summary>
	private float m_fSpeedMultiplier = 1f;

	/// <summary>
	/// Eases toward m_fTargetScrollSpeedUp through SmoothDamp, with m_fSpeedUpAccel as its velocity
	/// state.
	/// </summary>
	private float m_fScrollSpeedUp;

	private float m_fTargetScrollSpeedUp;

	private float m_fSpeedUpAccel;

	/// <summary>
	/// Length of the current speed ramp; 0.1 or less makes Update jump straight to m_fTargetSpeed.
	/// </summary>
	private float m_fSmoothTime = 1f;

	/// <summary>
	/// Seconds elapsed in the current ramp.
	/// </summary>
	private float m_fSmoothTimeLerping = 1f;

	private float m_fTargetSpeed;

	/// <summary>
	/// Speed the current ramp starts from.
	/// </summary>
	private float m_fSmoothSpeedAtStart;

	/// <summary>
	/// AABB corners, rebuilt with x pinned to 0 so the box follows only the rig's z.
	/// </summary>
	private Vector3 m_vBoxMin;

	private Vector3 m_vBoxMax;

	private Vector2 m_vScreenSize;

	private Vector3 m_vPrevPosition;

	/// <summary>
	/// Copy of the rig position while scrolling; it keeps advancing during game over, while the
	/// stage is not running, even though the rig stops.
	/// </summary>
	private Vector3 m_vPrzyklejonaPosition;

	private Vector3 m_vCameraStartPos = Vector4.zero;

	/// <summary>
	/// Offset derived from the aspect ratio and added to the main camera's start position.
	/// </summary>
	private Vector3 m_vCameraOffset = Vector3.zero;

	private float m_fFovChangeSmoothTime = 0.5f;

	private float m_fHorizontalScrollVelocity;

	private float m_fStartFOV;

	private float m_fTargetFOV;

	private float m_fFovChangeVelocity;

	private float m_fUWCameraStartOffset;

	private GameObject m_WaveDir;

	private GameObject m_BackgroundDir;

	private GameObject m_TerrainDir;

	/// <summary>
	/// Multiplier for FastPos: 0 in a selected bonus stage, so FastPos stays 0, otherwise 1.
	/// </summary>
	private float m_fFastPosStep;

	private bool m_bBonusStage;

	protected bool m_bGameOver;

	[Header("Bonus")]
	public float _BonusRotationSpeed = 20f;

	public float _BonusRotationMargin = 0.25f;

	public float _BonusMinFovMultiplier = 0.7f;

	private Transform m_coTransform;

	private Quaternion m_qInverseRotation;

	/// <summary>
	/// Counter for screenshot file names in Grab.
	/// </summary>
	private int camera_licznik;

	public int FastPos => m_nFastPos;

	public Vector3 PivotPosition => _Pivot.position;

	public Vector3 Position
	{
		get
		{
			return CoTransform.position;
		}
		set
		{
			CoTransform.position = value;
		}
	}

	public Vector3 LocalPosition
	{
		get
		{
			return CoTransform.localPosition;
		}
		set
		{
			CoTransform.localPosition = value;
		}
	}

	public Vector3 PositionPrzyklejona => m_vPrzyklejonaPosition;

	public Quaternion Rotation => CoTransform.rotation;

	public Quaternion InverseRotation => m_qInverseRotation;

	public static Vector3 CameraPosition
	{
		get
		{
			return mainCameraTransform.position;
		}
		set
		{
			mainCameraTransform.position = value;
		}
	}

	public Camera MainCamera => _MainCamera;

	public Transform MainCameraTransform => mainCameraTransform;

	/// <summary>
	/// Reads and writes the target, not the eased value that CurrentSpeed uses.
	/// </summary>
	public float ScrollSpeedUp
	{
		get
		{
			return m_fTargetScrollSpeedUp;
		}
		set
		{
			m_fTargetScrollSpeedUp = value;
		}
	}

	public static Vector3 ScrollSpeed => m_vScrollSpeed;

	/// <summary>
	/// Example: base speed 2, multiplier 1.5 and speed-up 0.5 give 3.5 units per second.
	/// </summary>
	private float CurrentSpeed => m_fCurrentSpeed * m_fSpeedMultiplier + m_fScrollSpeedUp;

	/// <summary>
	/// Caches the transform on first use.
	/// </summary>
	private Transform CoTransform
	{
		get
		{
			if (m_coTransform == null)
			{
				m_coTransform = base.transform;
			}
			return m_coTransform;
		}
	}

	public float UWCameraStartOffset => m_fUWCameraStartOffset;

	private void Awake()
	{
		// FastPos holds -100 only until Update first recomputes it.
		if (GameSettings.IsSelectedBonusStage)
		{
			m_fFastPosStep = 0f;
			m_nFastPos = 0;
		}
		else
		{
			m_fFastPosStep = 1f;
			m_nFastPos = -100;
		}
		m_fFastPosAlpha = 0f;
		m_WaveDir = GameObject.Find("Wave");
		m_BackgroundDir = GameObject.Find("Bkg");
		m_TerrainDir = GameObject.Find("Terrain");
		// Static, so CameraPosition points at the camera of the last instance that ran Awake.
		mainCameraTransform = _MainCamera.transform;
		m_fTargetSpeed = m_fCurrentSpeed = Speed;
		// This flag comes from the scene name, unlike the GameSettings flag above and
		// Stage._BonusStage read in Start.
		bool bBonusStage = Application.loadedLevelName.ToLower().Contains("bonus");
		singleton = this;
		if (!_Pivot)
		{
			_Pivot = CoTransform;
		}
		m_qInverseRotation = Quaternion.Inverse(CoTransform.rotation);
		// Landscape overrides are applied before the start position is captured, so the offsets
		// below build on them.
		if (GameSettings.LandscapeMode)
		{
			_MainCamera.farClipPlane = 40f;
			_MainCamera.fieldOfView = 35f;
			Vector3 localPosition = mainCameraTransform.localPosition;
			localPosition.y = 14.4604f;
			mainCameraTransform.localPosition = localPosition;
		}
		m_vCameraStartPos = mainCameraTransform.position;
		// Example: a 1080x1920 portrait screen has aspect 0.5625, so fAspectScale is 1.333 and the
		// camera rises 1.667; at aspect 0.75 fAspectScale is 1 and there is no offset.
		float fAspectScale = 0.75f / ((float)Screen.width / (float)Screen.height);
		// On this branch fAspectScale is fixed at 4/3, which gives y 1.667 and z -0.5. Adding the
		// local z and then subtracting it cancels, because nothing moves the camera in between.
		if (ScreenManager.AspectMultiplier > 1.02f)
		{
			fAspectScale = 4f / 3f;
			m_vCameraOffset.y = (fAspectScale - 1f) * 5f;
			m_vCameraOffset.z = (fAspectScale - 1f) * -1.5f;
			m_vCameraOffset.z += MainCameraTransform.localPosition.z;
			MainCamera.fieldOfView *= ScreenManager.AspectMultiplier;
			m_vCameraOffset.z -= MainCameraTransform.localPosition.z;
		}
		else
		{
			m_vCameraOffset.y = (fAspectScale - 1f) * 5f;
		}
		// Copied after the FOV changes so the overlay cameras line up with the main camera.
		_BulletsCamera.fieldOfView = _MainCamera.fieldOfView;
		_BulletsCamera.nearClipPlane = _MainCamera.nearClipPlane;
		_BulletsCamera.farClipPlane = _MainCamera.farClipPlane;
		_CubeFontsCamera.fieldOfView = _MainCamera.fieldOfView;
		_CubeFontsCamera.nearClipPlane = _MainCamera.nearClipPlane;
		_CubeFontsCamera.farClipPlane = _MainCamera.farClipPlane;
		m_fStartFOV = _MainCamera.fieldOfView;
		m_fTargetFOV = m_fStartFOV;
		MainCameraTransform.position = m_vCameraStartPos + m_vCameraOffset;
		// Outside bonus scenes the follow width grows with the cube of fAspectScale; 4/3 makes it
		// about 2.37 times larger.
		if (!bBonusStage)
		{
			LevelWidth *= fAspectScale * fAspectScale * fAspectScale;
			range.z *= fAspectScale;
		}
		m_vScreenSize = new Vector2(ScreenManager.Width, ScreenManager.Height);
		// On other stages the component stays disabled until EvStartGame enables it.
		base.enabled = GameSettings.SelectedStage == 0 || Application.loadedLevelName == "Stage_0";
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(_MainCamera);
		frustrumPlanes = new Plane[4];
		wideFrustrumPlanes = new Plane[2];
		int nPlanes = 0;
		int nWidePlanes = 0;
		// Planes facing mostly along z fill both arrays. Planes facing mostly along x go only into
		// frustrumPlanes, with their distance raised by one so points up to one unit outside still
		// pass. No more than four are kept.
		foreach (Plane plane in planes)
		{
			float fFacing = Vector3.Dot(plane.normal, Vector3.forward);
			if (Mathf.Abs(fFacing) > 0.5f && nPlanes < 4)
			{
				frustrumPlanes[nPlanes++] = plane;
				if (nWidePlanes < 2)
				{
					wideFrustrumPlanes[nWidePlanes++] = plane;
				}
				continue;
			}
			fFacing = Vector3.Dot(plane.normal, Vector3.right);
			if (Mathf.Abs(fFacing) > 0.5f && nPlanes < 4)
			{
				frustrumPlanes[nPlanes] = plane;
				frustrumPlanes[nPlanes].distance++;
				nPlanes++;
			}
		}
		// A ray from z -100 along +z crosses the two z-facing planes. Half the gap becomes range.z
		// and the midpoint, relative to the rig, becomes offset.z. Example: hits at 95 and 115
		// give range.z 10 and a midpoint at world z 5.
		Ray ray = new Ray(new Vector3(0f, 0f, -100f), Vector3.forward);
		float enter = 0f;
		float enter2 = 0f;
		wideFrustrumPlanes[0].Raycast(ray, out enter);
		wideFrustrumPlanes[1].Raycast(ray, out enter2);
		if (!bBonusStage)
		{
			range.z = (enter2 - enter) * 0.5f;
			enter += -100f + range.z;
			offset.z = enter - Position.z;
		}
		frustrumOffset = Position.z;
		// These are removed in OnDestroy; game over and game completed share one handler.
		Stage.EventStartGame += EvStartGame;
		Stage.EventGameOver += EvGameOver;
		Stage.EventGameCompleted += EvGameOver;
		Stage.EventQuitGame += EvQuitGame;
		Player.EventEndAnimFlyIntoStage += EvEndAnimFlyIntoStage;
		Intro.EventIntroStarted += EvIntroStarted;
		Intro.EventIntroFlightFinished += EvIntroFlightFinished;
		Intro.EventIntroFlyInto += EvIntroFlyInto;
		ScreenManager.ResolutionChangedEvent += EvResolutionChanged;
		// The clouds are parented to the rig so they scroll with it, and shifted by the same z
		// offset as the camera.
		if (_StartChmuryPrefab)
		{
			GameObject clouds = (GameObject)UnityEngine.Object.Instantiate(_StartChmuryPrefab);
			clouds.transform.parent = base.transform;
			Vector3 cloudsPosition = _StartCloudsOffset;
			cloudsPosition.z += m_vCameraOffset.z;
			clouds.transform.localPosition = cloudsPosition;
			clouds.transform.rotation = Quaternion.identity;
		}
		// Reads Camera.main, not _MainCamera, and combines its inverse rotation with half its
		// field of view; element [2,1] of that rotation becomes m_fFastPosAlpha.
		Quaternion rotation = Quaternion.Euler(90f, 0f, 0f) * Quaternion.Inverse(Camera.main.transform.rotation) * Quaternion.Euler(Camera.main.fieldOfView * 0.5f, 0f, 0f);
		Matrix4x4 rotationMatrix = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
		m_fFastPosAlpha = rotationMatrix[2, 1];
		Vector3 position = CoTransform.position;
		position.x = 0f;
		m_vBoxMin = position + offset - range;
		m_vBoxMax = position + offset + range;
	}

	/// <summary>
	/// In bonus stages the speed and ramp length are zeroed, so once scrolling begins Update copies
	/// the target speed directly.
	/// </summary>
	private void Start()
	{
		m_bBonusStage = Stage.singleton._BonusStage;
		if (m_bBonusStage)
		{
			m_fSmoothSpeedAtStart = (m_fCurrentSpeed = 0f);
			m_fSmoothTime = 0f;
			m_fSmoothTimeLerping = 0f;
		}
	}

	/// <summary>
	/// The counter is zero-padded to four digits, for example grab_0007.png, and the capture is
	/// taken at twice the screen size.
	/// </summary>
	private void Grab()
	{
		string filename = "grab_" + camera_licznik.ToString("0000") + ".png";
		camera_licznik++;
		Application.CaptureScreenshot(filename, 2);
	}

	private void OnDestroy()
	{
		Stage.EventStartGame -= EvStartGame;
		Stage.EventGameOver -= EvGameOver;
		Stage.EventGameCompleted -= EvGameOver;
		Stage.EventQuitGame -= EvQuitGame;
		Player.EventEndAnimFlyIntoStage -= EvEndAnimFlyIntoStage;
		Intro.EventIntroStarted -= EvIntroStarted;
		Intro.EventIntroFlightFinished -= EvIntroFlightFinished;
		Intro.EventIntroFlyInto -= EvIntroFlyInto;
		ScreenManager.ResolutionChangedEvent -= EvResolutionChanged;
	}

	private void Update()
	{
		Vector3 position = Player.singleton.Position;
		float deltaTime = Time.deltaTime;
		// Blends the player x toward a mix of player, rig, move target and offset. Example: player
		// 2, rig 0, move target 4 and offset 0 give (2+0+4)/2 = 3, then (3+0)/2 = 1.5. At time
		// scale 1 the result is 1.5; at 0 the player x of 2 stays.
		if (!m_bBonusStage && deltaTime > 0.01f && !m_bGameOver)
		{
			float fPlayerX = position.x;
			float fPlayerAndRigX = fPlayerX + Position.x;
			Vector3 moveTarget = Player.singleton.MoveTarget;
			float fMixX = (fPlayerAndRigX + moveTarget.x) * 0.5f;
			float fTargetOffsetX = Player.singleton.MoveTargetOffset.x;
			position.x = Mathf.Lerp(fPlayerX, (fMixX + fTargetOffsetX) * 0.5f, Mathf.Clamp01(Time.timeScale));
		}
		// Viewport x runs from 0 at the left edge to 1 at the right; y runs from bottom to top.
		position = _MainCamera.WorldToViewportPoint(position);
		float fViewportX = position.x;
		float fViewportY = position.y;
		if (m_bBonusStage)
		{
			// The view narrows as the player rises on screen; a start FOV of 60 at the top edge
			// with a 0.7 multiplier gives 42.
			m_fTargetFOV = m_fStartFOV * Mathf.Lerp(1f, _BonusMinFovMultiplier, fViewportY);
			float fFov = _MainCamera.fieldOfView;
			fFov = Mathf.SmoothDamp(fFov, m_fTargetFOV, ref m_fFovChangeVelocity, m_fFovChangeSmoothTime);
			_MainCamera.fieldOfView = fFov;
			_BulletsCamera.fieldOfView = fFov;
		}
		else if (Mathf.Abs(m_fTargetFOV - m_fStartFOV) > 0.01f || Mathf.Abs(m_fTargetFOV - _MainCamera.fieldOfView) > 0.01f)
		{
			float fFov = _MainCamera.fieldOfView;
			fFov = ((!(m_fFovChangeSmoothTime > 0.01f)) ? m_fTargetFOV : Mathf.SmoothDamp(fFov, m_fTargetFOV, ref m_fFovChangeVelocity, m_fFovChangeSmoothTime));
			_MainCamera.fieldOfView = fFov;
			_BulletsCamera.fieldOfView = fFov;
		}
		// Before the stage starts, or during a bonus fly-in, there is no forward scroll and x
		// follows the player scaled by fly-in progress. The early return skips the speed ramp, box
		// and rotation refresh.
		if (!Stage.singleton.isStarted() || (m_bBonusStage && Player.singleton.IsFlyingInto))
		{
			m_nFastPos = DistanceToFastPos(Position.z);
			if (Stage.singleton.isGameOver())
			{
				m_vPrzyklejonaPosition += Vector3.forward * (CurrentSpeed * deltaTime);
			}
			position = LocalPosition;
			if (!m_bBonusStage)
			{
				position.x = Mathf.Lerp(0f - LevelWidth, LevelWidth, fViewportX) * Player.singleton.FlyingIntoNormalizedTime;
			}
			LocalPosition = position;
			return;
		}
		Position += Vector3.forward * (CurrentSpeed * deltaTime);
		m_vPrzyklejonaPosition = Position;
		position = LocalPosition;
		m_nFastPos = DistanceToFastPos(Position.z);
		// The wrecks manager receives the full distance, including the speed-up.
		if (WrecksManager.singleton)
		{
			WrecksManager.singleton.AddDistance(CurrentSpeed * deltaTime);
		}
		m_vScrollSpeed = Vector3.forward * m_fCurrentSpeed * m_fSpeedMultiplier;
		if (m_bBonusStage)
		{
			// Maps viewport x 0, 0.5 and 1 to +1, 0 and -1. Example: x 0.1 gives 0.8, the 0.25
			// margin turns that into 0.733, and at speed 20 the rig yaws about 14.7 degrees per
			// second.
			float fSide = (0f - fViewportX) * 2f + 1f;
			if (Mathf.Abs(fSide) > _BonusRotationMargin)
			{
				float fSign = Mathf.Sign(fSide);
				fSide = (Mathf.Abs(fSide) - _BonusRotationMargin) / (1f - _BonusRotationMargin);
				float fYaw = fSign * fSide * deltaTime;
				fYaw *= _BonusRotationSpeed;
				Quaternion yawRotation = Quaternion.Euler(0f, fYaw, 0f);
				CoTransform.rotation *= yawRotation;
			}
		}
		else
		{
			// The smooth time shrinks as the player nears an edge. Example: x 0.9 gives 0.8,
			// InverseLerp gives 0.733 and the time is 0.217, then scaled by 60 times deltaTime.
			float fTargetX = Mathf.Lerp(0f - LevelWidth, LevelWidth, fViewportX);
			float fEdge = Mathf.Clamp01(Mathf.Abs(fViewportX - 0.5f) * 2f);
			fEdge = Mathf.Clamp01(Mathf.InverseLerp(_HScrollMinMargin, _HScrollMaxMargin, fEdge));
			float fScrollSmoothTime = Mathf.Lerp(_HScrollMaxSmoothTime, _HScrollMinSmoothTime, fEdge);
			position.x = Mathf.SmoothDamp(position.x, fTargetX, ref m_fHorizontalScrollVelocity, fScrollSmoothTime * 60f * deltaTime);
		}
		LocalPosition = position;
		// Example: ramping from 4 to 2 over 3 seconds with a linear curve gives 3 after 1.5
		// seconds.
		if (m_fSmoothTime > 0.1f)
		{
			float t = Mathf.Clamp01(m_fSmoothTimeLerping / m_fSmoothTime);
			m_fCurrentSpeed = Mathf.Lerp(m_fSmoothSpeedAtStart, m_fTargetSpeed, _ScrollSpeedChange.Evaluate(t));
			m_fSmoothTimeLerping += deltaTime;
		}
		else
		{
			m_fCurrentSpeed = m_fTargetSpeed;
		}
		m_fScrollSpeedUp = Mathf.SmoothDamp(m_fScrollSpeedUp, m_fTargetScrollSpeedUp, ref m_fSpeedUpAccel, _SpeedUpSmoothTime);
		position = CoTransform.position;
		position.x = 0f;
		m_vBoxMin = position + offset - range;
		m_vBoxMax = position + offset + range;
		m_qInverseRotation = Quaternion.Inverse(CoTransform.rotation);
		// Resetting the target makes a SetFov request last one frame, so callers must repeat it to
		// hold a narrower view.
		m_fTargetFOV = m_fStartFOV;
	}

	/// <summary>
	/// Example: z 12.6 gives 13; with step 0 it always gives 0.
	/// </summary>
	public int DistanceToFastPos(float distance)
	{
		return Mathf.RoundToInt(distance * m_fFastPosStep);
	}

	/// <summary>
	/// Always true in bonus stages and false before Awake. Only the two z-facing planes are tested,
	/// with no radius, plus the box's x limits.
	/// </summary>
	public bool IsVisible(Vector3 point)
	{
		if (m_bBonusStage)
		{
			return true;
		}
		if (wideFrustrumPlanes == null)
		{
			return false;
		}
		bool result = true;
		float fRigTravelZ = CoTransform.position.z - frustrumOffset;
		point.z -= fRigTravelZ;
		foreach (Plane plane in wideFrustrumPlanes)
		{
			if (plane.GetDistanceToPoint(point) < 0f)
			{
				result = false;
				break;
			}
		}
		if (point.x > m_vBoxMax.x || point.x < m_vBoxMin.x)
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// The radius lets spheres that overlap a plane pass; wide tests only the two z-facing planes.
	/// </summary>
	public bool IsInsideFrustrum(Vector3 point, float radius = 0f, bool wide = false)
	{
		if (m_bBonusStage)
		{
			return true;
		}
		if (frustrumPlanes == null || wideFrustrumPlanes == null)
		{
			return false;
		}
		bool result = true;
		float fRigTravelZ = CoTransform.position.z - frustrumOffset;
		point.z -= fRigTravelZ;
		Plane[] planes = frustrumPlanes;
		if (wide)
		{
			planes = wideFrustrumPlanes;
		}
		foreach (Plane plane in planes)
		{
			if (plane.GetDistanceToPoint(point) < 0f - radius)
			{
				result = false;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// The y coordinate is ignored.
	/// </summary>
	public bool IsInsideBox(Vector3 point)
	{
		if (point.z > m_vBoxMax.z || point.z < m_vBoxMin.z || point.x < m_vBoxMin.x || point.x > m_vBoxMax.x)
		{
			return false;
		}
		return true;
	}

	public bool IsInsideBox(Vector3 point, float radius)
	{
		if (point.z > m_vBoxMax.z + radius || point.z < m_vBoxMin.z - radius || point.x < m_vBoxMin.x - radius || point.x > m_vBoxMax.x + radius)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Tests z only.
	/// </summary>
	public bool IsInsideBox(float fPositionZ, float radius)
	{
		if (fPositionZ > m_vBoxMax.z + radius || fPositionZ < m_vBoxMin.z - radius)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True only when the point lies past the box's rear z edge by more than the radius.
	/// </summary>
	public bool IsBehindPlayer(Vector3 point, float radius)
	{
		if (point.z < m_vBoxMin.z - radius)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Follows the line from the camera through pos down to y = 0. Example: camera (0,10,0) and pos
	/// (2,5,4) give (4,0,8). The division by the height gap has no guard for pos at camera height.
	/// </summary>
	public Vector3 GetMainPlanePosition(Vector3 pos)
	{
		Vector3 toCamera = mainCameraTransform.position - pos;
		return new Vector3(pos.x - pos.y / toCamera.y * toCamera.x, 0f, pos.z - pos.y / toCamera.y * toCamera.z);
	}

	/// <summary>
	/// Below -5.9 the depth past that level is scaled by m_fFastPosAlpha; above it the result is 0.
	/// </summary>
	public static float GetFastPosWaterOffset(Vector3 pos)
	{
		if (pos.y < -5.9f)
		{
			return (pos.y + 5.9f) * m_fFastPosAlpha;
		}
		return 0f;
	}

	/// <summary>
	/// Negative heights are scaled by m_fFastPosAlpha; zero or above gives 0.
	/// </summary>
	public static float GetFastPosOffset(Vector3 pos)
	{
		if (pos.y < 0f)
		{
			return pos.y * m_fFastPosAlpha;
		}
		return 0f;
	}

	public Vector3 ClampScreenPosition(Vector3 pos)
	{
		return ClampScreenPosition(pos, 0.02f);
	}

	/// <summary>
	/// Projects to the y = 0 plane, then clamps horizontally inside ResizeViewport inset by margin
	/// times its width, and vertically by margin times the screen height. The result comes back
	/// through ScreenToWorldPoint at the projected point's depth.
	/// </summary>
	public Vector3 ClampScreenPosition(Vector3 pos, float margin)
	{
		Vector3 toCamera = mainCameraTransform.position - pos;
		pos = new Vector3(pos.x - pos.y / toCamera.y * toCamera.x, 0f, pos.z - pos.y / toCamera.y * toCamera.z);
		Vector3 screenPos = _MainCamera.WorldToScreenPoint(pos);
		float fInset = ResizeViewport.Width * margin;
		screenPos.x = Mathf.Clamp(screenPos.x, ResizeViewport.Left + fInset, ResizeViewport.Right - fInset);
		screenPos.y = Mathf.Clamp(screenPos.y, (float)ScreenManager.Height * margin, (float)ScreenManager.Height * (1f - margin));
		return _MainCamera.ScreenToWorldPoint(screenPos);
	}

	/// <summary>
	/// Reverses x at either side margin when moving outward, and reverses z near the bottom margin
	/// when z is falling. Uses the screen size kept current by EvResolutionChanged.
	/// </summary>
	public Vector3 FixPopupVelocity(Vector3 position, Vector3 velocity, float margin)
	{
		Vector3 result = velocity;
		Vector3 screenPos = _MainCamera.WorldToScreenPoint(position);
		if ((screenPos.x <= m_vScreenSize.x * margin && velocity.x < 0f) || (screenPos.x >= m_vScreenSize.x * (1f - margin) && velocity.x > 0f))
		{
			result.x *= -1f;
		}
		if (screenPos.y <= m_vScreenSize.y * margin && velocity.z < 0f)
		{
			result.z *= -1f;
		}
		return result;
	}

	/// <summary>
	/// Expects at least two elements: speed, then smooth time.
	/// </summary>
	private void SetScrollSpeed(float[] param)
	{
		SetScrollSpeed(param[0], param[1]);
	}

	/// <summary>
	/// Starts a new ramp from the current speed, with elapsed time reset to zero.
	/// </summary>
	private void SetScrollSpeed(float speed, float smoothTime = 1f)
	{
		m_fTargetSpeed = speed;
		m_fSmoothTime = smoothTime;
		m_fSmoothTimeLerping = 0f;
		m_fSmoothSpeedAtStart = m_fCurrentSpeed;
	}

	/// <summary>
	/// Example: 1.8 plus 0.5 is clamped to 2.
	/// </summary>
	public void AddScrollSpeed(float add)
	{
		m_fTargetSpeed += add;
		m_fTargetSpeed = Mathf.Clamp(m_fTargetSpeed, 0f, 2f);
	}

	/// <summary>
	/// The event fires before any change. Scene-object toggling includes this GameObject, so
	/// disabling stops Update. The audio listener moves between the main and GUI cameras, and
	/// neither listens during a cutscene. The GUI camera clears only depth while the game view
	/// shows, and clears to black otherwise.
	/// </summary>
	public void EnableCameras(bool bEnable = true, bool bSceneObjects = true, bool bCutscene = false)
	{
		if (GameCamera.EventGameCameraEnabled != null)
		{
			GameCamera.EventGameCameraEnabled(bEnable);
		}
		_MainCamera.enabled = bEnable;
		_BulletsCamera.enabled = bEnable;
		_CubeFontsCamera.enabled = bEnable;
		if (bSceneObjects)
		{
			if (m_WaveDir)
			{
				m_WaveDir.SetActive(bEnable);
			}
			if (m_BackgroundDir)
			{
				m_BackgroundDir.SetActive(bEnable);
			}
			if (m_TerrainDir)
			{
				m_TerrainDir.SetActive(bEnable);
			}
			base.gameObject.SetActive(bEnable);
		}
		_MainCamera.GetComponent<AudioListener>().enabled = bEnable && !bCutscene;
		TSingleton<GUICamera>.singleton.gameObject.GetComponent<AudioListener>().enabled = !bEnable && !bCutscene;
		if (bEnable || bCutscene)
		{
			TSingleton<GUICamera>.singleton._GUICamera.clearFlags = CameraClearFlags.Depth;
		}
		else
		{
			TSingleton<GUICamera>.singleton._GUICamera.backgroundColor = Color.black;
			TSingleton<GUICamera>.singleton._GUICamera.clearFlags = CameraClearFlags.SolidColor;
		}
	}

	/// <summary>
	/// Only narrows: a value above the current target is ignored. Example: start 60, target 40 and
	/// time 0.5 give 50.
	/// </summary>
	public void SetFov(float fTargetFOV, float fTime, float fSmoothTime)
	{
		float fFov = Mathf.Lerp(m_fStartFOV, fTargetFOV, fTime);
		if (fFov <= m_fTargetFOV + float.Epsilon)
		{
			m_fTargetFOV = fFov;
			m_fFovChangeSmoothTime = fSmoothTime;
		}
	}

	/// <summary>
	/// Outside intro and bonus stages, scrolling ramps up from the stage start speed.
	/// </summary>
	private void EvStartGame()
	{
		if (!Stage._IntroStage && !m_bBonusStage && _StageStartSmoothTime > 0.1f)
		{
			m_fSmoothSpeedAtStart = (m_fCurrentSpeed = _StageStartSpeed);
			m_fSmoothTime = _StageStartSmoothTime;
			m_fSmoothTimeLerping = 0f;
		}
		DifficultyLevel difficultyLevel = TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty);
		m_fSpeedMultiplier = difficultyLevel.scrollMultiplier;
		base.enabled = true;
	}

	private void EvQuitGame()
	{
		EnableCameras(false, true, false);
		_BonusRotationSpeed = 0f;
	}

	/// <summary>
	/// Restores normal time, ramps down from the current speed to the game-over speed and drops the
	/// speed-up. The flag stops the player-follow blend.
	/// </summary>
	private void EvGameOver()
	{
		Time.timeScale = 1f;
		Time.fixedDeltaTime = 0.02f;
		m_fTargetSpeed = _GameOverSpeed;
		m_fSmoothTime = _GameOverSmoothTime;
		m_fSmoothTimeLerping = 0f;
		m_fSmoothSpeedAtStart = m_fCurrentSpeed;
		m_fTargetScrollSpeedUp = 0f;
		m_bGameOver = true;
	}

	private void EvEndAnimFlyIntoStage()
	{
	}

	private void EvIntroStarted()
	{
	}

	private void EvIntroFlyInto()
	{
	}

	/// <summary>
	/// Scrolling ramps from the intro start speed, and the stage resumes updating.
	/// </summary>
	private void EvIntroFlightFinished()
	{
		m_fSmoothTime = _IntroSmoothTime;
		m_fSmoothTimeLerping = 0f;
		m_fSmoothSpeedAtStart = (m_fCurrentSpeed = _IntroStartSpeed);
		Stage.singleton.enabled = true;
	}

	private void EvResolutionChanged(int nWidth, int nHeight)
	{
		m_vScreenSize = new Vector2(nWidth, nHeight);
	}

	/// <summary>
	/// Draws the AABB box with x pinned to 0, matching the box Update builds.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (CoTransform != null)
		{
			Vector3 position = CoTransform.position;
			position.x = 0f;
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireCube(position + offset, range * 2f);
		}
	}
}
