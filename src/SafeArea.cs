/*
 * Caches a screen rectangle, its normalized form and a downward shift, recalculating them only
 * when the screen orientation changes, and flags screens whose short-to-long side ratio is below
 * 0.5425.
 */
using UnityEngine;

public class SafeArea
{
	static private bool m_bUltraWideScreen;
	static private Rect m_rectSafeArea;
	static private Rect m_rectNormalizedSafeArea;
	static private float m_fShiftDown;

    static private ScreenOrientation m_eScreenOrientation;

	public static bool UltraWideScreen
	{
		get { return m_bUltraWideScreen; }
	}
	public static float ShiftDown
	{
		get { UpdateSafeArea(); return m_fShiftDown; }
	}
    public static Rect ScreenRect
    {
        get { UpdateSafeArea(); return m_rectSafeArea; }
    }
    public static Rect NormalizedScreenRect
    {
        get { UpdateSafeArea(); return m_rectNormalizedSafeArea; }
    }

	static SafeArea()
	{
		CheckAspect();
	}

	private static void UpdateSafeArea()
    {
		// Zero means nothing has been cached yet, so the first read recalculates.
		if (m_eScreenOrientation == 0 || m_eScreenOrientation != Screen.orientation) {
			m_eScreenOrientation = Screen.orientation;
			RecalcSafeAreaArea ();
		}
    }

	private static void RecalcSafeAreaArea()
    {
		CheckAspect();
        float x = 0;
        float y = 0;
        float w = Screen.width;
        float h = Screen.height;
        if (Screen.orientation == ScreenOrientation.Portrait)
        {            
            m_fShiftDown = y / (float)Screen.height;
			// Converts y so it is measured from the bottom: a rectangle starting y from the top
			// with height h starts at Screen.height - y - h from the bottom.
			y = (float)Screen.height - y - h;
        }
		else
		{
			m_fShiftDown = 0;
		}
        m_rectSafeArea = new Rect(x, y, w, h);
        m_rectNormalizedSafeArea = new Rect(x / Screen.width, y / Screen.height, w / Screen.width, h / Screen.height);
    }

	private static void CheckAspect()
	{
		float w,h;
		// Dividing the short side by the long side makes the test independent of orientation;
		// 1080×2340 either way gives 0.4615, which counts as ultra wide.
		if(Screen.width < Screen.height) {
			w = Screen.width;
			h = Screen.height;
		} else {
			w = Screen.height;
			h = Screen.width;
		}
		float aspect = w /h;
		m_bUltraWideScreen = aspect < 0.5425f;
	}
}
