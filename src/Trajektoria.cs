// Trajektoria: the flight path of a Wave's enemies (and of a Boss), read from a TextAsset.
//
// Text format: one point of the path a line, three numbers "x y z" separated by spaces, tabs,
// commas or semicolons, '.' as the decimal point. Blank lines and lines starting with '#' or "//"
// are skipped; a line that does not hold three numbers is skipped with a warning. The points are
// offsets from the root position (the Wave's position), multiplied component-wise by the scale.
//
// The path is the polyline through the points. GetPosition takes the travelled part of the path,
// 0 = first point, 1 = last point, measured along its length (GetMaxDistance, in world units).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Trajektoria
{
	// What a unit does when it reaches the end of the path (applied by Enemy).
	public enum eTrajectoryWrapMode
	{
		Once = 0,	// the unit leaves the path: onWaveTrajectoryComplete (an escape for plain enemies)
		Loop,		// starts again from the first point
		Clamp		// stays at the last point
	}

	private static readonly char[] s_vSeparators = { ' ', '\t', ',', ';' };

	private List<Vector3> m_vPoints = new List<Vector3>();	// scaled offsets from the root
	private float[] m_vLengths = new float[0];				// length of the path up to each point
	private float m_fMaxDistance;
	private Vector3 m_vRootPosition;
	private Vector3 m_vScale;

	public Trajektoria(string strText, Vector3 vRootPos, Vector3 vScale)
	{
		m_vRootPosition = vRootPos;
		m_vScale = vScale;
		Parse(strText);
	}

	public void setRootPosition(Vector3 vRootPos)
	{
		m_vRootPosition = vRootPos;
	}

	// Replaces the points with another path's text; root and scale stay.
	public void SwapTrajectoryData(string strText)
	{
		Parse(strText);
	}

	// Length of the path in world units.
	public float GetMaxDistance()
	{
		return m_fMaxDistance;
	}

	// World position at the travelled part fDist (0..1, clamped) of the path.
	public Vector3 GetPosition(float fDist)
	{
		return m_vRootPosition + GetOffset(fDist);
	}

	// Heading of the first segment, degrees about the y axis (0 = +z, 90 = +x).
	public float GetStartAngle()
	{
		for (int i = 1; i < m_vPoints.Count; ++i)
		{
			Vector3 vDir = m_vPoints[i] - m_vPoints[0];
			vDir.y = 0f;
			if (vDir.sqrMagnitude > 0.000001f)
			{
				return Mathf.Atan2(vDir.x, vDir.z) * Mathf.Rad2Deg;
			}
		}
		return 0f;
	}

	public void DrawGizmos(Vector3 vRootPos)
	{
		Gizmos.color = Color.yellow;
		DrawPath(vRootPos);
	}

	// The path, plus a preview of a unit at the travelled part fPreview with its height and bank;
	// the ghost object, if any, is placed there.
	public void DrawGizmosSelected(Vector3 vRootPos, AnimationCurve przechyl, AnimationCurve wysokosc, float fPreview, GameObject ghost, Transform ghostModel, bool bLockRotation)
	{
		Gizmos.color = Color.green;
		DrawPath(vRootPos);

		float t = Mathf.Clamp01(fPreview);
		Vector3 vPos = vRootPos + GetOffset(t);
		if (wysokosc != null)
		{
			vPos.y += wysokosc.Evaluate(t);
		}

		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(vPos, 0.5f);

		if (ghost != null)
		{
			ghost.transform.position = vPos;
			if (!bLockRotation)
			{
				Vector3 vDir = GetOffset(Mathf.Clamp01(t + 0.01f)) - GetOffset(t);
				vDir.y = 0f;
				if (vDir.sqrMagnitude > 0.000001f)
				{
					ghost.transform.rotation = Quaternion.LookRotation(vDir);
				}
			}
		}

		if (ghostModel != null && przechyl != null)
		{
			ghostModel.localRotation = Quaternion.AngleAxis(przechyl.Evaluate(t), Vector3.forward);
		}
	}

	private void DrawPath(Vector3 vRootPos)
	{
		for (int i = 1; i < m_vPoints.Count; ++i)
		{
			Gizmos.DrawLine(vRootPos + m_vPoints[i - 1], vRootPos + m_vPoints[i]);
		}
		if (m_vPoints.Count > 0)
		{
			Gizmos.DrawSphere(vRootPos + m_vPoints[0], 0.2f);
		}
	}

	private Vector3 GetOffset(float fDist)
	{
		int nCount = m_vPoints.Count;
		if (nCount == 0)
		{
			return Vector3.zero;
		}
		if (nCount == 1 || m_fMaxDistance <= 0f)
		{
			return m_vPoints[0];
		}

		float fAlong = Mathf.Clamp01(fDist) * m_fMaxDistance;

		// Last point whose length does not pass fAlong.
		int nLo = 0;
		int nHi = nCount - 1;
		while (nHi - nLo > 1)
		{
			int nMid = (nLo + nHi) / 2;
			if (m_vLengths[nMid] <= fAlong)
			{
				nLo = nMid;
			}
			else
			{
				nHi = nMid;
			}
		}

		float fSegment = m_vLengths[nHi] - m_vLengths[nLo];
		float f = fSegment > 0f ? (fAlong - m_vLengths[nLo]) / fSegment : 0f;
		return Vector3.Lerp(m_vPoints[nLo], m_vPoints[nHi], f);
	}

	private void Parse(string strText)
	{
		m_vPoints.Clear();

		if (strText != null)
		{
			string[] vLines = strText.Split('\n');
			for (int i = 0; i < vLines.Length; ++i)
			{
				string strLine = vLines[i].Trim();
				if (strLine.Length == 0 || strLine.StartsWith("#") || strLine.StartsWith("//"))
				{
					continue;
				}

				string[] vParts = strLine.Split(s_vSeparators, StringSplitOptions.RemoveEmptyEntries);
				float x, y, z;
				if (vParts.Length == 3 && ParseFloat(vParts[0], out x) && ParseFloat(vParts[1], out y) && ParseFloat(vParts[2], out z))
				{
					m_vPoints.Add(Vector3.Scale(new Vector3(x, y, z), m_vScale));
				}
				else
				{
					Debug.LogWarning("Trajektoria: line " + (i + 1) + " skipped: " + strLine);
				}
			}
		}

		m_vLengths = new float[m_vPoints.Count];
		m_fMaxDistance = 0f;
		for (int i = 1; i < m_vPoints.Count; ++i)
		{
			m_fMaxDistance += (m_vPoints[i] - m_vPoints[i - 1]).magnitude;
			m_vLengths[i] = m_fMaxDistance;
		}
	}

	private static bool ParseFloat(string strValue, out float fValue)
	{
		return float.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue);
	}
}
