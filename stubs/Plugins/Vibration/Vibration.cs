// Stands in for the Android vibration helper (Vibration): there is nothing to shake.

public static class Vibration
{
	public static void Vibrate(float seconds)
	{
	}
}
