/*
 * Sets this object's material render queue at Start to the chosen base queue plus an offset, e.g.
 * Transparent with offset 2 gives 3002.
 */
using UnityEngine;

public class RenderQueue : MonoBehaviour
{
	public enum RenderQueueType
	{
		Background	= 1000,
		Geometry	= 2000,
		AlphaTest	= 2450,
		Transparent	= 3000,
		Overlay		= 4000,
	}
	public RenderQueueType _Type = RenderQueueType.Geometry;
	public int _Offset = 0;

	// Use this for initialization
	void Start()
	{
		renderer.material.renderQueue = (int)_Type + _Offset;
	}

}
