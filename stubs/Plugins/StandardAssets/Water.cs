// Stands in for the water asset script and its render-mode setting: it holds the wave values
// and draws nothing.
using UnityEngine;

public enum WaterRenderMode
{
	Detailed
}

public class Water : MonoBehaviour
{
	public Vector4 m_WaveSpeed;
	public Vector4 m_WaveScale;
}
