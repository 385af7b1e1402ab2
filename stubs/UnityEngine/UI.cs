// Stand-in for the Unity engine's UI (UnityEngine.UI: Image, Text, Button, Slider, Toggle, InputField), the
// events its controls call as the scene wires them (UnityEngine.Events), and the canvas group; values are
// held, nothing is drawn; a control's event is what a player's click, drag or typing ends in.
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

	public class Button : MonoBehaviour
	{
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}

	public class Slider : MonoBehaviour
	{
		public float value;
		public Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();
	}

	public class Toggle : MonoBehaviour
	{
		public bool isOn;
	}

	public class InputField : MonoBehaviour
	{
		public string text = "";
		public Events.UnityEvent<string> onEndEdit = new Events.UnityEvent<string>();
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// The calls a control makes, in the order they were added.
	public class UnityEvent
	{
		UnityAction m_coCalls;

		public void AddListener(UnityAction call)
		{
			m_coCalls += call;
		}

		public void Invoke()
		{
			if (m_coCalls != null)
				m_coCalls();
		}
	}

	public class UnityEvent<T0>
	{
		UnityAction<T0> m_coCalls;

		public void AddListener(UnityAction<T0> call)
		{
			m_coCalls += call;
		}

		public void Invoke(T0 arg0)
		{
			if (m_coCalls != null)
				m_coCalls(arg0);
		}
	}
}
