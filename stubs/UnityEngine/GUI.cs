// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUILayoutOption), used only by the
// game's debug tools: nothing is drawn and no control is ever pressed.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static void Label(Rect position, string text) { }

		/// <summary>
		/// Buttons here always return false, and toggles and selection grids return their input;
		/// Unity returns what a click changed.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }

		public static bool Toggle(Rect position, bool value, string text) { return value; }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }

		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

		public static void Label(string text, params GUILayoutOption[] options) { }

		public static bool Button(string text, params GUILayoutOption[] options) { return false; }

		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }

		public static void Space(float pixels) { }

		public static void FlexibleSpace() { }

		public static void BeginHorizontal(params GUILayoutOption[] options) { }

		public static void EndHorizontal() { }

		public static void BeginVertical(params GUILayoutOption[] options) { }

		public static void EndVertical() { }

		public static void BeginArea(Rect screenRect) { }

		public static void EndArea() { }
	}
}
