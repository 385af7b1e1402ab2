// Stand-in for the Unity engine's UI (UnityEngine.UI: Image, Text, Slider, Toggle, InputField) and the canvas
// group; values are held, nothing is drawn.
namespace UnityEngine
{
	public class CanvasGroup : Component
	{
		public float alpha = 1f;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Slider : MonoBehaviour
	{
		public float value;
	}

	public class Toggle : MonoBehaviour
	{
		public bool isOn;
	}

	public class InputField : MonoBehaviour
	{
		public string text = "";
	}
}
