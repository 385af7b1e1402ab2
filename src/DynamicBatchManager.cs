// DynamicBatchManager: holds SimpleMesh, the plain vertex, uv and triangle arrays of a quad that
// IDT_QuadSpriteAnimations builds and hands out (GetMesh) for batching.
using UnityEngine;

public class DynamicBatchManager : MonoBehaviour
{
	public class SimpleMesh
	{
		public Vector3[] vertices;
		public Vector2[] uv;
		public int[] triangles;
	}
}
