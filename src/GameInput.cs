/*
 * Polls Unity input once per frame and republishes it as static events. Finger touches and mouse
 * button 0 share one touch-ID scheme, in which the sentinel m_nPenTouchID stands for the mouse.
 * Update first reports orientation changes. While IsActive is false it then emits only skip
 * events; otherwise it handles Escape and each touch's down, held and up states, giving the
 * assigned DialogManager first look at each one. Press time and position are stored per finger ID
 * so the release can be classed as a click, and static query helpers mirror Unity's Input API but
 * read false while inactive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameInput : MonoBehaviour
{
    public static event Action<int> EventTouchDown;
    public static event Action<int> EventTouchUp;
    public static event Action<int> EventTouchClicked;
    public static event Action<int> EventTouchPressed;

    public static event Action EventBtnBackPressed;
    public static event Action EventBtnPausePressed;

    public static event Action<float> EventMouseScrolled;

    public static event Action<float, float, bool> EventGamePad1AxisUpdated;
    public static event Action<float, float, bool> EventGamePad2AxisUpdated;
    public static event Action EventGamePadConnected;
    public static event Action EventGamePadDisconnected;
    public static event Action EventGamePadActivated;
    public static event Action EventGamePadDeactivated;
    public static event Action<EGamePadButton> EventGamePadButtonPressed;
    public static event Action<EGamePadButton> EventGamePadButtonReleased;

    public static event Action<bool> EventSkipPressed;
    public static event Action EventSkipReleased;

    public static event Action<ScreenOrientation> EventScreenRotated;

    /// <summary>
    /// A release counts as a click only if it comes within this many seconds of the press; e.g.
    /// down at 3.2 s and up at 3.5 s gives 0.3, which passes.
    /// </summary>
    public const float TIME_CLICK = 0.5f;
    /// <summary>
    /// Squared pixel distance, compared against sqrMagnitude so no square root is needed; 250
    /// allows about 15.8 px of drift, so a 10 px slide (100) still clicks and a 20 px slide (400)
    /// does not.
    /// </summary>
    public const float DISTANCE_CLICK_SQR = 250.0f;


    /// <summary>
    /// Pad-1 values come first and the Pad2 values follow; None is zero, so a default value names
    /// no button.
    /// </summary>
    public enum EGamePadButton
    {
        None = 0,
        ButtonA,
        ButtonB,
        ButtonX,
        ButtonY,
        DPadRight,
        DPadLeft,
        DPadUp,
        DPadDown,
        ButtonSelect,
        ButtonStart,
        ButtonL1,
        ButtonR1,
        ButtonL2,
        ButtonR2,
        ButtonL3,
        ButtonR3,

        Pad2ButtonA,
        Pad2ButtonB,
        Pad2ButtonX,
        Pad2ButtonY,
        Pad2DPadRight,
        Pad2DPadLeft,
        Pad2DPadUp,
        Pad2DPadDown,
        Pad2ButtonSelect,
        Pad2ButtonStart,
        Pad2ButtonL1,
        Pad2ButtonR1,
        Pad2ButtonL2,
        Pad2ButtonR2,
        Pad2ButtonL3,
        Pad2ButtonR3
    }

    public DialogManager _DialogManager = null;

    public AnimationCurve _GamePadeSensitivity = null;
    public static bool _UseGamePadSensitivityCurve = false;

    /// <summary>
    /// Rotation that calibratedAcceleration applies to raw accelerometer readings;
    /// CalibrateAccelerometr sets it, and being static it is shared by every instance.
    /// </summary>
    public static Quaternion m_vCalibrationQuaternion = Quaternion.identity;
    /// <summary>
    /// Sentinel that UpdatedTouch and the ByIndex/ByID helpers treat as the mouse, used both as a
    /// touch index and as a finger ID; those helpers check it before reading Input.touches, so a
    /// real index or fingerId equal to it would be read as the mouse.
    /// </summary>
    private static int m_nPenTouchID = 100;

    /// <summary>
    /// Static, so one flag gates every instance and every static query helper; when false, Update
    /// reports only skip events, and the GetKey and GetMouseButton helpers return false.
    /// </summary>
    private static bool m_bIsActive = true;
    public static bool IsActive
    {
        get
        {
            return m_bIsActive;
        }
        set
        {
            m_bIsActive = value;
        }
    }

    /// <summary>
    /// Last orientation seen; Start seeds it so the first Update does not report a rotation.
    /// </summary>
    private ScreenOrientation m_eCurrentScreenOrientation;

    private static bool m_bGamePadConnected = false;
    private static bool m_bGamePadActive = false;
    private static int m_nGamePadsNum = 0;

    /// <summary>
    /// Press time per finger ID or mouse sentinel; it is written on touch down and set to -1 on
    /// release rather than removed, so entries persist for reused IDs.
    /// </summary>
    private Dictionary<int, float> m_vTimeButtonPressed = new Dictionary<int, float>();
    /// <summary>
    /// Screen position at press per finger ID, set to zero on release; OnTouchUp measures the
    /// release position against it.
    /// </summary>
    private Dictionary<int, Vector3> m_vButtonDownPos = new Dictionary<int, Vector3>();

    public static Vector3 acceleration
    {
        get
        {
            return Input.acceleration;
        }
    }

    /// <summary>
    /// Raw reading rotated by the stored calibration; with the identity default it equals
    /// acceleration.
    /// </summary>
    public static Vector3 calibratedAcceleration
    {
        get
        {
            return GetFixAcceleration(Input.acceleration, m_vCalibrationQuaternion);
        }
    }

    public static bool GamePadConnected
    {
        get { return m_bGamePadConnected; }
    }
    public static bool GamePadActive
    {
        get { return m_bGamePadActive; }
    }
    public static int GamePadsNum
    {
        get { return m_nGamePadsNum; }
    }
    private void Awake()
    {
        // Without this Unity reports a single touch, so the per-touch loop in Update would never
        // see a second finger.
        Input.multiTouchEnabled = true;

        // Both maps are static, so only the first GameInput to wake fills them; later instances
        // reuse them, including the default map owned by that first instance.
        if (m_vGamePadButtonsDictionary == null)
        {
            m_vGamePadButtonsDictionary = m_vGamePadButtonsDictionary_Default;
        }

        if (m_vGamePadButtonsPressedDictionary == null)
        {
            m_vGamePadButtonsPressedDictionary = new Dictionary<EGamePadButton, bool>();

            // Every enum value gets a false entry, so GetGamePadKey finds a key for any button;
            // GetGamePadKey needs this Awake to have run, because until then the map is null.
            var enumValues = System.Enum.GetValues(typeof(EGamePadButton));
            foreach (EGamePadButton item in enumValues)
            {
                m_vGamePadButtonsPressedDictionary.Add(item, false);
            }
        }
    }

	void Start ()
    {
        m_eCurrentScreenOrientation = Screen.orientation;
	}

    void Update()
    {
        // Polled each frame; the event fires once per change and carries the new orientation.
        if (m_eCurrentScreenOrientation != Screen.orientation)
        {
            m_eCurrentScreenOrientation = Screen.orientation;
            if (EventScreenRotated != null)
            {
                EventScreenRotated(m_eCurrentScreenOrientation);
            }
        }

        // While inactive, no touches are dispatched and only skip events are produced. They read
        // Unity's Input directly, because this class's own key helpers return false in this state.
        if (!m_bIsActive)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (EventSkipPressed != null)
                {
                    // true marks a mouse-button skip; the gamepad path below passes false.
                    EventSkipPressed(true);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (EventSkipReleased != null)
                {
                    EventSkipReleased();
                }
            }

            // Scans the key map for keys mapped to ButtonA; under the default map only
            // Joystick1Button2 qualifies, so pad 2's A key does not skip.
            foreach (var button in m_vGamePadButtonsDictionary)
            {
                var key = button.Key;
                var index = button.Value;
                if (index == EGamePadButton.ButtonA)
                {
                    if (Input.GetKeyDown(key))
                    {
                        if (EventSkipPressed != null)
                        {
                            EventSkipPressed(false);
                        }
                    }
                    else if (Input.GetKeyUp(key))
                    {
                        if (EventSkipReleased != null)
                        {
                            EventSkipReleased();
                        }
                    }
                }
            }

            // Returning here skips Escape and touch handling for the whole frame.
            return;
        }

        // The DialogManager is told before EventBtnBackPressed subscribers, and both are told
        // whatever the manager does.
        if (GetKeyDown(KeyCode.Escape))
        {
            if (_DialogManager != null)
            {
                _DialogManager.EvKeyBackPressed();
            }

            if (EventBtnBackPressed != null)
            {
                EventBtnBackPressed();
            }
        }

        // i is a touch index, not a finger ID; UpdatedTouch converts it with GetTouchID.
        for (int i = 0; i < Input.touchCount; ++i)
        {
            UpdatedTouch(i);
        }

        // The mouse is polled only when no finger is down; passing the sentinel routes every
        // helper to mouse button 0.
        if (Input.touchCount == 0)
        {
            UpdatedTouch(m_nPenTouchID);
        }

        UpdateGamePad();
    }

    // The pads' buttons of the key map and their sticks (vertical first, as Player reads them): a pad
    // button connects and activates the gamepad, which steers with the stick (the joystick control, not
    // saved); a touch deactivates it and gives back the saved control.
    private void UpdateGamePad()
    {
        if (m_bGamePadActive && (Input.touchCount > 0 || Input.GetMouseButtonDown(0)))
        {
            m_bGamePadActive = false;
            GameSettings.ControlType = (GameSettings.EControlType)PlayerPrefsWrapper.GetInt("ControlType", (int)GameSettings.EControlType.TOUCH);
            if (EventGamePadDeactivated != null)
            {
                EventGamePadDeactivated();
            }
        }

        foreach (var button in m_vGamePadButtonsDictionary)
        {
            if (Input.GetKeyDown(button.Key))
            {
                if (!m_bGamePadConnected)
                {
                    m_bGamePadConnected = true;
                    m_nGamePadsNum = 1;
                    if (EventGamePadConnected != null)
                    {
                        EventGamePadConnected();
                    }
                }
                if (!m_bGamePadActive)
                {
                    m_bGamePadActive = true;
                    GameSettings.ControlType = GameSettings.EControlType.JOYSTICK;
                    if (EventGamePadActivated != null)
                    {
                        EventGamePadActivated();
                    }
                }
                m_vGamePadButtonsPressedDictionary[button.Value] = true;
                if (_DialogManager != null)
                {
                    _DialogManager.EvGamePadButtonPressed(button.Value);
                }
                if (EventGamePadButtonPressed != null)
                {
                    EventGamePadButtonPressed(button.Value);
                }
            }
            else if (Input.GetKeyUp(button.Key))
            {
                m_vGamePadButtonsPressedDictionary[button.Value] = false;
                if (_DialogManager != null)
                {
                    _DialogManager.EvGamePadButtonReleased(button.Value);
                }
                if (EventGamePadButtonReleased != null)
                {
                    EventGamePadButtonReleased(button.Value);
                }
            }
        }

        if (m_bGamePadActive)
        {
            float fH1 = Input.GetAxis("Horizontal"), fV1 = Input.GetAxis("Vertical");
            float fH2 = Input.GetAxis("Horizontal2"), fV2 = Input.GetAxis("Vertical2");
            if (EventGamePad1AxisUpdated != null)
            {
                EventGamePad1AxisUpdated(fV1, fH1, fH1 != 0f || fV1 != 0f);
            }
            if (EventGamePad2AxisUpdated != null)
            {
                EventGamePad2AxisUpdated(fV2, fH2, fH2 != 0f || fV2 != 0f);
            }
        }
    }

    private void OnTouchUp(int nTouchID, Vector3 vTouchPosition)
    {
        // Clicked means both tests pass. After a reset the stored time is -1, so Time.time + 1
        // always exceeds TIME_CLICK and a release with no fresh press never clicks; an ID that was
        // never pressed reads 0 and Vector3.zero.
        bool bIsClicked = (Time.time - GetTouchPressedTime(nTouchID)) <= TIME_CLICK 
                        && ((vTouchPosition - GetTouchDownPos(nTouchID)).sqrMagnitude <= DISTANCE_CLICK_SQR);

        // The DialogManager gets the release before the events, and subscribers see
        // EventTouchClicked before EventTouchUp.
        if (_DialogManager != null)
        {
            _DialogManager.EvMouseButtonUp(nTouchID, vTouchPosition, bIsClicked);
        }

        if (EventTouchClicked != null && bIsClicked)
        {
            EventTouchClicked(nTouchID);
        }

        if (EventTouchUp != null)
        {
            EventTouchUp(nTouchID);
        }

        // Clearing both entries stops a later release without a new press from reusing these
        // values.
        ResetTouchPressedTime(nTouchID);
        ResetTouchDownPos(nTouchID);
    }

    /// <summary>
    /// Looks for a current finger with this ID; any other ID, including the mouse sentinel or a
    /// lifted finger, falls back to the mouse position.
    /// </summary>
    public static Vector3 GetPosition(int nID)
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
            if (GetTouchID(i) == nID)
            {
                return GetTouchPositionByIndex(i);
            }
        }

        return Input.mousePosition;
    }

    /// <summary>
    /// Takes a touch index or the mouse sentinel and handles exactly one of down, up or held per
    /// frame, in that priority; stored time and position are keyed by finger ID, as OnTouchUp
    /// expects.
    /// </summary>
    private void UpdatedTouch(int nTouchID)
    {
        if (GetTouchDownByIndex(nTouchID))
        {
            SetTouchPressedTime(GetTouchID(nTouchID), Time.time);
            SetTouchDownPos(GetTouchID(nTouchID), GetTouchPositionByIndex(nTouchID));

            // If EvMouseButtonDown returns true, EventTouchDown is not raised, but the press time
            // and position are already recorded, so the release is still reported and can still
            // click.
            if (_DialogManager == null || (
                !_DialogManager.EvMouseButtonDown(GetTouchID(nTouchID), GetTouchPositionByIndex(nTouchID))))
            {
                if (EventTouchDown != null)
                {
                    EventTouchDown(GetTouchID(nTouchID));
                }
            }
        }
        else if (GetTouchUpByIndex(nTouchID))
        {
            OnTouchUp(GetTouchID(nTouchID), GetTouchPositionByIndex(nTouchID));
        }
        else if (GetTouchPressedByIndex(nTouchID))
        {
            // Runs on every frame the touch is held, whether stationary or moving.
            if (_DialogManager != null)
            {
                _DialogManager.EvMouseButton(GetTouchID(nTouchID), GetTouchPositionByIndex(nTouchID));
            }

            if (EventTouchPressed != null)
            {
                EventTouchPressed(GetTouchID(nTouchID));
            }
        }
    }

    /// <summary>
    /// Searches current touches for a finger with this ID and reports its Began phase; mouse input
    /// is never consulted here, and a missing ID or an inactive state gives false.
    /// </summary>
    public static bool GetMouseButtonDown(int nID)
    {
        if (m_bIsActive)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                if (GetTouchID(i) == nID)
                {
                    return GetTouchDownByIndex(i);
                }
            }

            return false;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Same search as GetMouseButtonDown, but true while the finger is held, stationary or moving.
    /// </summary>
    public static bool GetMouseButton(int nID)
    {
        if (m_bIsActive)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                if (GetTouchID(i) == nID)
                {
                    return GetTouchPressedByIndex(i);
                }
            }

            return false;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Same search, but true on the frame the touch ends or is canceled.
    /// </summary>
    public static bool GetMouseButtonUp(int nID)
    {
        if (m_bIsActive)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                if (GetTouchID(i) == nID)
                {
                    return GetTouchUpByIndex(i);
                }
            }

            return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The GetKey helpers wrap Unity's Input calls and read false whenever IsActive is false.
    /// </summary>
    public static bool GetKeyUp(KeyCode key)
    {
        if (!m_bIsActive)
        {
            return false;
        }

        return Input.GetKeyUp(key);
    }
    public static bool GetKeyDown(KeyCode key)
    {
        if (!m_bIsActive)
        {
            return false;
        }

        return Input.GetKeyDown(key);
    }
    public static bool GetKey(KeyCode key)
    {
        if (!m_bIsActive)
        {
            return false;
        }

        return Input.GetKey(key);
    }

    private static Dictionary<EGamePadButton, bool> m_vGamePadButtonsPressedDictionary;
    /// <summary>
    /// Reads the stored pressed state; a button missing from the map gives false.
    /// </summary>
    public static bool GetGamePadKey(EGamePadButton button)
    {
        if (m_vGamePadButtonsPressedDictionary.ContainsKey(button))
        {
            return  m_vGamePadButtonsPressedDictionary[button];
        }
        return false;
    }

    /// <summary>
    /// Takes a touch index, not a finger ID, and has no mouse branch, so the index must be below
    /// Input.touchCount.
    /// </summary>
    public static Vector3 DeltaPosition(int nIndex)
    {
        return Input.GetTouch(nIndex).deltaPosition;
    }

    /// <summary>
    /// The argument goes to GetTouchPhaseByIndex, so it is treated as a touch index; for the mouse
    /// sentinel it means button 0 is held.
    /// </summary>
    public static bool Moved(int nID)
    {
        return GetTouchPhaseByIndex(nID, TouchPhase.Moved);
    }

    /// <summary>
    /// Overwrites an existing entry, so a reused finger ID replaces its old time.
    /// </summary>
    private void SetTouchPressedTime(int nTouchID, float fTime)
    {
        if (m_vTimeButtonPressed.ContainsKey(nTouchID))
        {
            m_vTimeButtonPressed[nTouchID] = fTime;
        }
        else
        {
            m_vTimeButtonPressed.Add(nTouchID, fTime);
        }
    }

    private void SetTouchDownPos(int nTouchID, Vector3 vPos)
    {
        if (m_vButtonDownPos.ContainsKey(nTouchID))
        {
            m_vButtonDownPos[nTouchID] = vPos;
        }
        else
        {
            m_vButtonDownPos.Add(nTouchID, vPos);
        }
    }

    /// <summary>
    /// Returns 0 for an ID never pressed and -1 after a release reset.
    /// </summary>
    private float GetTouchPressedTime(int nTouchID)
    {
        if (m_vTimeButtonPressed.ContainsKey(nTouchID))
        {
            return m_vTimeButtonPressed[nTouchID];
        }
        return 0.0f;
    }

    private Vector3 GetTouchDownPos(int nTouchID)
    {
        if (m_vButtonDownPos.ContainsKey(nTouchID))
        {
            return m_vButtonDownPos[nTouchID];
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Sets markers instead of removing keys; the -1 time guarantees that a later unpaired release
    /// does not click.
    /// </summary>
    private void ResetTouchPressedTime(int nTouchID)
    {
        if (m_vTimeButtonPressed.ContainsKey(nTouchID))
        {
            m_vTimeButtonPressed[nTouchID] = -1.0f;
        }
    }
    private void ResetTouchDownPos(int nTouchID)
    {
        if (m_vButtonDownPos.ContainsKey(nTouchID))
        {
            m_vButtonDownPos[nTouchID] = Vector3.zero;
        }
    }

    /// <summary>
    /// The ByIndex helpers index Input.touches directly, so an index at or above touchCount throws;
    /// the sentinel is checked first and mapped to mouse button 0.
    /// </summary>
    public static bool GetTouchDownByIndex(int nTouchIndex)
    {
        if (nTouchIndex == m_nPenTouchID)
        {
            return Input.GetMouseButtonDown(0);
        }

        return (Input.touches[nTouchIndex].phase == TouchPhase.Began);
    }
    /// <summary>
    /// The ByID helpers translate the finger ID with GetTouchIndex and return false when no such
    /// finger is down.
    /// </summary>
    public static bool GetTouchDownByID(int nTouchID)
    {
        if (nTouchID == m_nPenTouchID)
        {
            return Input.GetMouseButtonDown(0);
        }

        int nTouchIndex = GetTouchIndex(nTouchID);
        if (nTouchIndex != -1)
        {
            return (Input.touches[nTouchIndex].phase == TouchPhase.Began);
        }
        return false;
    }

    /// <summary>
    /// Held means stationary or moving; the Began frame does not count as held.
    /// </summary>
    public static bool GetTouchPressedByIndex(int nTouchIndex)
    {
        if (nTouchIndex == m_nPenTouchID)
        {
            return Input.GetMouseButton(0);
        }

        return (Input.touches[nTouchIndex].phase == TouchPhase.Stationary
            || Input.touches[nTouchIndex].phase == TouchPhase.Moved);
    }
    public static bool GetTouchPressedByID(int nTouchID)
    {
        if (nTouchID == m_nPenTouchID)
        {
            return Input.GetMouseButton(0);
        }

        int nTouchIndex = GetTouchIndex(nTouchID);
        if (nTouchIndex != -1)
        {
            return (Input.touches[nTouchIndex].phase == TouchPhase.Stationary
                || Input.touches[nTouchIndex].phase == TouchPhase.Moved);
        }
        return false;
    }

    public static int touchCount
    {
        get
        {
            return Input.touchCount;
        }
    }

    /// <summary>
    /// Counts only real fingers held past their Began frame; the mouse is never counted.
    /// </summary>
    public static int NumTouchPressed
    {
        get
        {
            int nResult = 0;

            for (var iTouchIndex = 0; iTouchIndex < Input.touchCount; ++iTouchIndex)
            {
                if (Input.touches[iTouchIndex].phase == TouchPhase.Stationary
                    || Input.touches[iTouchIndex].phase == TouchPhase.Moved)
                {
                    ++nResult;
                }
            }

            return nResult;
        }
    }
    /// <summary>
    /// Canceled counts as a release, so an interrupted touch still goes through OnTouchUp and can
    /// register as a click.
    /// </summary>
    public static bool GetTouchUpByIndex(int nTouchIndex)
    {
        if (nTouchIndex == m_nPenTouchID)
        {
            return Input.GetMouseButtonUp(0);
        }

        return (Input.touches[nTouchIndex].phase == TouchPhase.Ended 
            || Input.touches[nTouchIndex].phase == TouchPhase.Canceled);
    }
    public static bool GetTouchUpByID(int nTouchID)
    {
        if (nTouchID == m_nPenTouchID)
        {
            return Input.GetMouseButtonUp(0);
        }

        int nTouchIndex = GetTouchIndex(nTouchID);
        if (nTouchIndex != -1)
        {
            return (Input.touches[nTouchIndex].phase == TouchPhase.Ended
                || Input.touches[nTouchIndex].phase == TouchPhase.Canceled);
        }
        return false;
    }

    /// <summary>
    /// For the mouse, Moved and Stationary both mean button 0 is held, because the mouse path has
    /// no movement test; any other phase gives false.
    /// </summary>
    public static bool GetTouchPhaseByIndex(int nTouchIndex, TouchPhase cPase)
    {
        if (nTouchIndex == m_nPenTouchID)
        {
            bool result = false;

            switch (cPase)
            {
                case TouchPhase.Began:
                    result = Input.GetMouseButtonDown(0);
                    break;

                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    result = Input.GetMouseButtonUp(0);
                    break;

                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    result = Input.GetMouseButton(0);
                    break;
            }

            return result;
        }

        return (Input.touches[nTouchIndex].phase == cPase);
    }
    public static bool GetTouchPhaseByID(int nTouchID, TouchPhase cPase)
    {
        if (nTouchID == m_nPenTouchID)
        {
            bool result = false;

            switch (cPase)
            {
                case TouchPhase.Began:
                    result = Input.GetMouseButtonDown(0);
                    break;

                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    result = Input.GetMouseButtonUp(0);
                    break;

                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    result = Input.GetMouseButton(0);
                    break;
            }

            return result;
        }

        int nTouchIndex = GetTouchIndex(nTouchID);
        if (nTouchIndex != -1)
        {
            return (Input.touches[nTouchIndex].phase == cPase);
        }
        return false;
    }

    public static Vector3 GetTouchPositionByIndex(int nTouchIndex)
    {
        if (nTouchIndex == m_nPenTouchID)
        {
            return Input.mousePosition;
        }
        return Input.touches[nTouchIndex].position;
    }
    /// <summary>
    /// An ID with no current finger gives Vector3.zero, unlike GetPosition, which falls back to the
    /// mouse.
    /// </summary>
    public static Vector3 GetTouchPositionByID(int nTouchID)
    {
        if (nTouchID == m_nPenTouchID)
        {
            return Input.mousePosition;
        }

        int nTouchIndex = GetTouchIndex(nTouchID);
        if (nTouchIndex != -1)
        {
            return Input.touches[nTouchIndex].position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Converts an index to a finger ID; the sentinel maps to itself, so mouse entries share the
    /// ID-keyed maps.
    /// </summary>
    public static int GetTouchID(int nTouchIndex)
    {
        if (nTouchIndex == m_nPenTouchID)
        {
            return m_nPenTouchID;
        }
        return Input.touches[nTouchIndex].fingerId;
    }
    /// <summary>
    /// Linear search over current touches; returns -1 when no finger has this ID.
    /// </summary>
    public static int GetTouchIndex(int nTouchID)
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
            if (Input.touches[i].fingerId == nTouchID)
            {
                return i;
            }
        }
        return -1;
    }

    public static void CalibrateAccelerometr()
    {
        m_vCalibrationQuaternion = GetCalibrateAccelerometer();
    }
    
    /// <summary>
    /// Builds the rotation from (0,0,-1) to the current reading and inverts it, so the current pose
    /// later reads as (0,0,-1). Example: if calibrated at (0,-1,0), a later reading of (0,-1,0)
    /// comes out as (0,0,-1).
    /// </summary>
    public static Quaternion GetCalibrateAccelerometer()
    {
        Quaternion q = Quaternion.FromToRotation(new Vector3(0, 0, -1), Input.acceleration);
        return Quaternion.Inverse(q);

    }

    /// <summary>
    /// Only rotates the reading, so its length is kept.
    /// </summary>
    public static Vector3 GetFixAcceleration(Vector3 acceleration, Quaternion calibrationQuaternion)
    {
        return calibrationQuaternion * acceleration;
    }

    /// <summary>
    /// Calls to Log, including the building of their string argument, are removed from builds where
    /// ENABLE_LOGS is not defined.
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_LOGS")]
    private static void Log(string log)
    {
        Debug.Log("GameInput: " + log);
    }

    /// <summary>
    /// Maps Unity joystick key codes to logical buttons; it is static, so one map serves all
    /// instances and the skip scan in Update.
    /// </summary>
    static Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary;
    /// <summary>
    /// Default mapping that the first Awake places in the static map; under it Joystick1Button2 is
    /// ButtonA and Joystick1Button0 is ButtonY.
    /// </summary>
    Dictionary<KeyCode, EGamePadButton> m_vGamePadButtonsDictionary_Default = new Dictionary<KeyCode, EGamePadButton>()
    {
        {KeyCode.Joystick1Button0, EGamePadButton.ButtonY},
        {KeyCode.Joystick1Button1, EGamePadButton.ButtonB},
        {KeyCode.Joystick1Button2, EGamePadButton.ButtonA},
        {KeyCode.Joystick1Button3, EGamePadButton.ButtonX},
        {KeyCode.Joystick1Button4, EGamePadButton.ButtonL1},
        {KeyCode.Joystick1Button5, EGamePadButton.ButtonR1},
        {KeyCode.Joystick1Button6, EGamePadButton.ButtonL2},
        {KeyCode.Joystick1Button7, EGamePadButton.ButtonR2},
        {KeyCode.Joystick1Button8, EGamePadButton.ButtonSelect},
        {KeyCode.Joystick1Button9, EGamePadButton.ButtonStart},

        {KeyCode.Joystick2Button0, EGamePadButton.Pad2ButtonY},
        {KeyCode.Joystick2Button1, EGamePadButton.Pad2ButtonB},
        {KeyCode.Joystick2Button2, EGamePadButton.Pad2ButtonA},
        {KeyCode.Joystick2Button3, EGamePadButton.Pad2ButtonX},
        {KeyCode.Joystick2Button4, EGamePadButton.Pad2ButtonL1},
        {KeyCode.Joystick2Button5, EGamePadButton.Pad2ButtonR1},
        {KeyCode.Joystick2Button6, EGamePadButton.Pad2ButtonL2},
        {KeyCode.Joystick2Button7, EGamePadButton.Pad2ButtonR2},
        {KeyCode.Joystick2Button8, EGamePadButton.ButtonSelect},
        {KeyCode.Joystick2Button9, EGamePadButton.ButtonStart},

        // A TV remote's keys as Android hands them on: its arrows are the D-pad, its centre (Enter) is A.
        {KeyCode.UpArrow, EGamePadButton.DPadUp},
        {KeyCode.DownArrow, EGamePadButton.DPadDown},
        {KeyCode.RightArrow, EGamePadButton.DPadRight},
        {KeyCode.LeftArrow, EGamePadButton.DPadLeft},
        {KeyCode.Return, EGamePadButton.ButtonA}
    };
}
