/*
 * Tracks the native screen size captured at type load and a current render resolution scaled from
 * it. Changes are applied through a coroutine that enables a clear camera, calls
 * Screen.SetResolution between end-of-frame waits and then raises ResolutionChangedEvent. Public
 * static calls route through the singleton instance, so they do nothing until one exists, and
 * screens at 300 DPI or more ignore unforced resolution changes. DPI is rescaled with the
 * resolution, so later readers see the effective density.
 */
using UnityEngine;
using System.Collections;

public class ScreenManager : TSingleton<ScreenManager>
{
    public static event System.Action<int, int> ResolutionChangedEvent;

    private Camera m_CoClearCamera;

    private static int m_nWidth;
    public static int Width
    {
        get { return m_nWidth; }
    }

    private static int m_nHeight;
    public static int Height
    {
        get { return m_nHeight; }
    }

    private static float m_fAspectRatio = 1;
    public static float Aspect
    {
        get { return m_fAspectRatio; }
    }

    private static float m_fAspectMultiplier = -1;
    public static float AspectMultiplier
    {
        get
        {
            // A negative value marks it as not yet computed; it is computed once from the native
            // size, e.g. 1080×2340 gives 0.5625 / 0.4615 ≈ 1.219, × 0.915 ≈ 1.115, while 1080×1920
            // gives 0.915, raised to the floor of 1.
            if (m_fAspectMultiplier < 0)
            {
                float w = 0.5625f / ((float)ScreenWidth / (float)ScreenHeight);
                m_fAspectMultiplier = Mathf.Max(w * 0.915f, 1);
            }
            return m_fAspectMultiplier;
        }
    }

    public static bool FixedResolution
    {
        get { return m_fScreenDPI >= 300; }
    }

    private static float m_fDPI;
    public static float DPI
    {
        get { return m_fDPI; }
    }

    private static int m_nScreenWidth;
    public static int ScreenWidth
    {
        get { return m_nScreenWidth; }
    }

    private static int m_nScreenHeight;
    public static int ScreenHeight
    {
        get { return m_nScreenHeight; }
    }

    private static float m_fScreenDPI;
    public static float ScreenDPI
    {
        get { return m_fScreenDPI; }
    }

    private static float m_fScreenScaleLow = 1.0f;
    private static float m_fScreenScale = 1.0f;
    public static float ScreenScale
    {
        get { return m_fScreenScale; }
    }
    public static float ScreenScaleLow
    {
        get { return m_fScreenScaleLow; }
        set { m_fScreenScaleLow = value; }
    }

    public static bool LockFullResolution
    {
        get
        {
            return false;
        }
        set
        {
        }
    }
    private static float m_fLockResRevertedScale = 1.0f;

    static ScreenManager()
    {
        // Captured once, so ScreenWidth and ScreenHeight keep the native size while Width and
        // Height follow later resolution changes.
        m_nScreenWidth = Screen.width;
        m_nScreenHeight = Screen.height;
        m_nWidth = m_nScreenWidth;
        m_nHeight = m_nScreenHeight;
        m_fAspectRatio = (float)m_nWidth / (float)m_nHeight;
    }
    
    protected override void Awake()
    {
        base.Awake();

        if (singleton == this)
        {
            DontDestroyOnLoad(gameObject);

            // The clear camera stays off until a resolution change needs it.
            m_CoClearCamera = GetComponent<Camera>();
            if (m_CoClearCamera)
            {
                m_CoClearCamera.enabled = false;
            }

            m_fDPI = m_fScreenDPI = Screen.dpi;
			m_fDPI = m_fScreenDPI = DisplayMetricsAndroid.DensityDPI;
        }
    }
        
    public static void SetLowResolution(bool bForce = false)
    {
        // Forcing bypasses the FixedResolution check but leaves m_fScreenScale unchanged; the
        // unforced path records the low scale through SetScreenScale.
        if (bForce)
        {
            if (singleton)
            {
                singleton.SetResolution(
                    Mathf.RoundToInt(m_fScreenScaleLow * m_nScreenWidth),
                    Mathf.RoundToInt(m_fScreenScaleLow * m_nScreenHeight),
                    true);
			}
		}
        else
        {
            SetScreenScale(m_fScreenScaleLow);
        }
    }
    
    public static void SetFullResolution()
    {
        m_fScreenScale = 1.0f;

        if (singleton)
        {
            singleton.SetResolution(m_nScreenWidth, m_nScreenHeight);
        }
    }

    public static void SetScreenScale(float fScale, bool bForce = false)
    {
        if (singleton)
        {
            singleton.ChangeScreenScale(fScale, bForce);
        }
    }
    
    private void ChangeScreenScale(float fScale, bool bForce = false)
    {
        m_fScreenScale = fScale;
        
        int nWidth = Mathf.RoundToInt(m_nScreenWidth * fScale);
        int nHeight = Mathf.RoundToInt(m_nScreenHeight * fScale);
        
        SetResolution(nWidth, nHeight, bForce);
    }
    
    void SetResolution(int nWidth, int nHeight, bool bForce = false)
    {
        if (!FixedResolution || bForce)
        {
            // Sizes of 128 pixels or less fall back to the native size, so a scale near zero
            // cannot shrink the screen.
            if (nWidth <= 128 || nHeight <= 128)
            {
                nWidth = m_nScreenWidth;
                nHeight = m_nScreenHeight;
            }
            
            // Unchanged sizes are skipped, so repeated calls with the same scale start no
            // coroutine.
            if (m_nWidth != nWidth ||
                m_nHeight != nHeight)
            {
                m_nWidth = nWidth;
                m_nHeight = nHeight;
                
                float fR = (float)nWidth / (float)m_nScreenWidth;
                // DPI scales with the square of the width ratio, e.g. half the native width gives
                // a quarter of the native DPI.
                m_fDPI = m_fScreenDPI * (fR * fR);
                
                if (m_CoClearCamera != null)
                {
                    StartCoroutine(ChangeResolution(nWidth, nHeight));
                }
            }
        }
    }
    
    IEnumerator ChangeResolution(int nWidth, int nHeight)
    {
        // The clear camera is enabled around the switch, and the end-of-frame waits let several
        // frames finish before and after it; listeners are told only after the camera is off
        // again.
        m_CoClearCamera.enabled = true;
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        Screen.SetResolution(nWidth, nHeight, true);
        
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        m_CoClearCamera.enabled = false;
        
        yield return new WaitForEndOfFrame();

        if (ResolutionChangedEvent != null)
        {
            ResolutionChangedEvent(nWidth, nHeight);
        }
    }
    
}
