/*
 * Plays a sprite-sheet animation on a unit quad held as a DynamicBatchManager.SimpleMesh and
 * returned by GetMesh. Start builds the quad after the base class has started. Each MoveTexture
 * call copies the renderer's sorting values and moves the UVs to the cell of _CurrentFrame in a
 * _FramesX by _FramesY grid.
 */
using UnityEngine;

public class IDT_QuadSpriteAnimations : ZALNORIA_SpriteAnimations
{
	public Renderer m_GlowRenderer;

	private DynamicBatchManager.SimpleMesh m_QuadMesh;
	private int[] m_Triangles;

	private Vector3[] m_Vertices;

	private Vector2[] m_UV = new Vector2[4];
	public Vector2[] UV
	{
		get
		{
			return m_UV;
		}
	}

	public int sortingLayerID;
	public int sortingOrder;

	private int m_nPrevFrame = -1;

	protected override void Start()
	{
		base.Start();
		GenerateQuad();
	}

	void OnDestroy()
	{
	}

	protected override void MoveTexture()
	{
		sortingLayerID = renderer.sortingLayerID;
		sortingOrder = renderer.sortingOrder;

		if (_CurrentFrame != m_nPrevFrame)
		{
			UpdateUV();
		}
	}

	private void GenerateQuad()
	{
		if (m_QuadMesh == null)
		{
			m_QuadMesh = new DynamicBatchManager.SimpleMesh();
		}

		m_Triangles = new int[6]
		{
			0, 1, 2,
			0, 2, 3
		};

		m_UV = new Vector2[4];

		m_Vertices = new Vector3[4];

		// The cell size must be set before UpdateUV, which reads it.
		_ScaleX = 1.0f / _FramesX;
		_ScaleY = 1.0f / _FramesY;

		UpdateUV();

		float size = 0.5f;

		m_Vertices[0] = new Vector3(-size, -size, 0);
		m_Vertices[1] = new Vector3(-size, +size, 0);
		m_Vertices[2] = new Vector3(+size, +size, 0);
		m_Vertices[3] = new Vector3(+size, -size, 0);

		m_QuadMesh.vertices = m_Vertices;
		m_QuadMesh.uv = m_UV;
		m_QuadMesh.triangles = m_Triangles;
	}

	public DynamicBatchManager.SimpleMesh GetMesh()
	{
		return m_QuadMesh;
	}
	
	private void UpdateUV()
	{
		// The column is the frame modulo _FramesX, and the row comes from the frame divided by
		// _FramesX, wrapped to _FramesY. Each is scaled by one cell's size, so frame 5 in a
		// 4-column sheet gets u = 1 × 0.25 = 0.25.
		float u = _CurrentFrame % _FramesX * _ScaleX;
		float v = (_CurrentFrame / _FramesX) % _FramesY * _ScaleY;

		m_UV[0] = new Vector2(u + _ScaleX, v + _ScaleY);
		m_UV[1] = new Vector2(u, v + _ScaleY);
		m_UV[2] = new Vector2(u, v);
		m_UV[3] = new Vector2(u + _ScaleX, v);
	}
}
