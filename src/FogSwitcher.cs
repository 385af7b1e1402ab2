using UnityEngine;

//	Allows the player to toggle fog on and off.
public class FogSwitcher : MonoBehaviour {
	private void OnGUI() {
		var value = RenderSettings.fog;
		value = GUI.Toggle(new Rect(Screen.width-128, Screen.height-64, 128, 64), value, "Fog");
		if (value != RenderSettings.fog) {
			RenderSettings.fog = value;
		}
	}
}
