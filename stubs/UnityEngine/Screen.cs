// Stand-in for the Unity engine's screen and device: Screen, ScreenOrientation, SleepTimeout, SystemInfo,
// Handheld and TouchScreenKeyboard. The values are fixed ones of a plausible phone; the host or a test sets them.
using System;

namespace UnityEngine
{
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		// Values the host or a test sets.
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 320f;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout = SleepTimeout.SystemSetting;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	// Fixed values of a plausible device; the host or a test may change them.
	public static class SystemInfo
	{
		public static string deviceName = "Android Device";
		public static string deviceModel = "Generic Android Phone";
		public static string deviceUniqueIdentifier = "5f2b1c7e9a0d4e8b9c3a6f1d2e4b7a90";
		public static string operatingSystem = "Android OS 7.0 / API-24";
		public static string processorType = "ARMv7 VFPv3 NEON";
		public static string graphicsDeviceName = "Adreno (TM) 530";
		public static int systemMemorySize = 2048;
		public static bool supportsImageEffects = true;
		public static bool supportsRenderTextures = true;

		public static int processorCount { get { return Environment.ProcessorCount; } }

		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
	}

	public static class Handheld
	{
		// There is no shader cache to clear.
		public static void ClearShaderCache() { }
	}

	public enum TouchScreenKeyboardType { NumberPad = 4 }

	// The on-screen keyboard: nothing is shown. A test types by setting text, and ends it with done or wasCanceled.
	public class TouchScreenKeyboard
	{
		// The keyboard opened last (for the host and the tests).
		public static TouchScreenKeyboard last;

		public string text;
		public bool done;
		public bool wasCanceled;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder = "")
		{
			last = new TouchScreenKeyboard();
			last.text = text ?? "";
			return last;
		}
	}
}
