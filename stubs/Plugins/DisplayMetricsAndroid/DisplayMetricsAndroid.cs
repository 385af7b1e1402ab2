// Stands in for the Android display metrics helper (DisplayMetricsAndroid): the screen's density.
using UnityEngine;

public static class DisplayMetricsAndroid
{
	public static float DensityDPI
	{
		get { return Screen.dpi; }
	}
}
