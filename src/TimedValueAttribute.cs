/*
 * Editor-only attribute that formats a number of seconds as days, hours, minutes, seconds and
 * milliseconds.
 */
using System;
using System.Diagnostics;
using UnityEngine;

[Conditional("UNITY_EDITOR")]
public class TimedValueAttribute : PropertyAttribute
{
	public TimedValueAttribute()
	{
	}

	public string GetText(float fNumSeconds)
	{
		// Example: 3725.5 gives 3725 s and 500 ms, printed as 0[d] -> 1[h] -> 2[m] -> 5[s] ->
		// 500[ms].
		TimeSpan tTimeSpan = new TimeSpan(0, 0, 0, Mathf.FloorToInt(fNumSeconds), Mathf.RoundToInt((fNumSeconds - Mathf.FloorToInt(fNumSeconds)) * 1000.0f));

		int nDays = tTimeSpan.Days; tTimeSpan -= new TimeSpan(tTimeSpan.Days, 0, 0, 0);
		int nHours = tTimeSpan.Hours; tTimeSpan -= new TimeSpan(tTimeSpan.Hours, 0, 0);
		int nMin = tTimeSpan.Minutes; tTimeSpan -= new TimeSpan(0, tTimeSpan.Minutes, 0);
		int nSec = tTimeSpan.Seconds; tTimeSpan -= new TimeSpan(0, 0, tTimeSpan.Seconds);
		int nMiliSec = tTimeSpan.Milliseconds;

		return nDays + "[d] -> " + nHours + "[h] -> " + nMin + "[m] -> " + nSec + "[s] -> " + nMiliSec + "[ms]";
	}
}
