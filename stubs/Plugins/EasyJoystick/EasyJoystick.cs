// Stands in for the EasyJoystick component (joystick control mode of the game panel):
// Enable shows it for a touch, Disable hides it; it draws nothing.
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
	public void Enable(int touchId)
	{
		enabled = true;
	}

	public void Disable()
	{
		enabled = false;
	}
}
