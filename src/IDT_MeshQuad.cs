/*
 * Builds a single four-vertex quad mesh at runtime and puts it on this object's MeshFilter.
 * GenerateQuad runs from Start or from the context menu. It turns the chosen facing axis into a
 * horizontal and a vertical basis, shifts the corners so the chosen anchor sits on the pivot, then
 * fills in positions, two UV sets, optional vertex colours and two triangles. The Mesh it creates
 * is kept in m_Mesh, reused by later calls and destroyed in OnDestroy.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class IDT_MeshQuad : MonoBehaviour
{
	public IDT_Enums.EWorldAxes _Axis; // Quad orientation
	public IDT_Enums.EMeshAnchor _Anchor;
	public Vector2 _QuadSize = new Vector2(1, 1);
	public Rect _UVs = new Rect(0, 0, 1, 1);
	public bool _AssignVertexColors;
	public Color _VertexColor = Color.white;

	/// <summary>
	/// Basis directions chosen per axis in GenerateQuad; every corner is a combination of these
	/// two, so they fix the quad's plane and its in-plane orientation.
	/// </summary>
	private Vector3 m_vHorizontal;
	private Vector3 m_vVertical;
	/// <summary>
	/// Shift added to every corner: half the size moves the chosen edge onto the pivot, and zero
	/// keeps the quad centred on that axis.
	/// </summary>
	private Vector2 m_vAnchorOffset;
	private Mesh m_Mesh;

	void Start()
	{
		GenerateQuad();
	}

	[ContextMenu("Generate Quad")]
	public void GenerateQuad()
	{
		// Check which axis are we facing
		switch (_Axis)
		{
			case IDT_Enums.EWorldAxes.X_PLUS:
				m_vHorizontal = Vector3.forward;
				m_vVertical = Vector3.up;
				break;

			case IDT_Enums.EWorldAxes.X_MINUS:
				m_vHorizontal = Vector3.back;
				m_vVertical = Vector3.up;
				break;

			case IDT_Enums.EWorldAxes.Y_PLUS:
				m_vHorizontal = Vector3.right;
				m_vVertical = Vector3.forward;
				break;

			case IDT_Enums.EWorldAxes.Y_MINUS:
				m_vHorizontal = Vector3.right;
				m_vVertical = Vector3.back;
				break;

			case IDT_Enums.EWorldAxes.Z_PLUS:
				m_vHorizontal = Vector3.left;
				m_vVertical = Vector3.up;
				break;

			case IDT_Enums.EWorldAxes.Z_MINUS:
				m_vHorizontal = Vector3.right;
				m_vVertical = Vector3.up;
				break;

			// An axis value with no case returns before the mesh is touched, so the filter keeps
			// whatever mesh it already had.
			default:
				return;
		}

		// Reset on each call so that a changed anchor does not keep the previous shift; MIDDLE
		// rows and columns stay at zero.
		m_vAnchorOffset = Vector2.zero;

		// Y
		if(_Anchor == IDT_Enums.EMeshAnchor.BOTTOM_LEFT || _Anchor == IDT_Enums.EMeshAnchor.BOTTOM_MIDDLE || _Anchor == IDT_Enums.EMeshAnchor.BOTTOM_RIGHT)
		{
			m_vAnchorOffset.y = (_QuadSize.y / 2);
		}
		
		if(_Anchor == IDT_Enums.EMeshAnchor.TOP_LEFT || _Anchor == IDT_Enums.EMeshAnchor.TOP_MIDDLE || _Anchor == IDT_Enums.EMeshAnchor.TOP_RIGHT)
		{
			m_vAnchorOffset.y = -(_QuadSize.y / 2);
		}

		// X
		if(_Anchor == IDT_Enums.EMeshAnchor.TOP_LEFT || _Anchor == IDT_Enums.EMeshAnchor.MIDDLE_LEFT || _Anchor == IDT_Enums.EMeshAnchor.BOTTOM_LEFT)
		{
			m_vAnchorOffset.x = (_QuadSize.x / 2);
		}
		
		if(_Anchor == IDT_Enums.EMeshAnchor.TOP_RIGHT || _Anchor == IDT_Enums.EMeshAnchor.MIDDLE_RIGHT || _Anchor == IDT_Enums.EMeshAnchor.BOTTOM_RIGHT)
		{
			m_vAnchorOffset.x = -(_QuadSize.x / 2);
		}

		Vector3[] anchor = new Vector3[4];
		Vector2[] anchor_UVsByPosition = new Vector2[4];
		Vector2[] anchor_UVsByArea = new Vector2[4];

		// Corners are 0 top-left, 1 top-right, 2 bottom-left and 3 bottom-right in basis terms.
		// Example: size (2, 1), BOTTOM_LEFT and Z_MINUS give offset (1, 0.5), so corner 0 is (0,
		// 1, 0) and corner 3 is (2, 0, 0), and the quad extends right and up from the pivot.
		anchor[0] = m_vHorizontal * (-_QuadSize.x / 2 + m_vAnchorOffset.x) + m_vVertical * (_QuadSize.y / 2 + m_vAnchorOffset.y);
		anchor[1] = m_vHorizontal * (_QuadSize.x / 2 + m_vAnchorOffset.x) + m_vVertical * (_QuadSize.y / 2 + m_vAnchorOffset.y);
		anchor[2] = m_vHorizontal * (-_QuadSize.x / 2 + m_vAnchorOffset.x) + m_vVertical * (-_QuadSize.y / 2 + m_vAnchorOffset.y);
		anchor[3] = m_vHorizontal * (_QuadSize.x / 2 + m_vAnchorOffset.x) + m_vVertical * (-_QuadSize.y / 2 + m_vAnchorOffset.y);

		// UVs mapping on position
		anchor_UVsByPosition[0] = new Vector2(_UVs.x, _UVs.y + _UVs.height);							// Top-Left
		anchor_UVsByPosition[1] = new Vector2(_UVs.x + _UVs.width, _UVs.y + _UVs.height);			// Top-Right
		anchor_UVsByPosition[2] = new Vector2(_UVs.x, _UVs.y);										// Bottom-Left
		anchor_UVsByPosition[3] = new Vector2(_UVs.x + _UVs.width, _UVs.y);							// Bottom-Right

		// UVs mapping on vertex area
		anchor_UVsByArea[0] = new Vector2(0, 1); // Top-Left
		anchor_UVsByArea[1] = new Vector2(1, 1); // Top-Right
		anchor_UVsByArea[2] = new Vector2(0, 0); // Bottom-Left
		anchor_UVsByArea[3] = new Vector2(1, 0); // Bottom-Right

		// Indices follow the corner layout above: (0, 1, 2) covers the top-left half and (1, 3, 2)
		// the bottom-right half.
		int[] triangles = new int[6]
		{
			0 + 0, 0 + 1, 0 + 2,			// trig1
			0 + 1, 0 + 3, 0 + 2				// trig2
		};
		
		// generate mesh only once
		if(m_Mesh == null)
		{
			m_Mesh = new Mesh();
		}
		
		// draw quads
		m_Mesh.vertices = anchor;

		if(_AssignVertexColors)
		{
			// One colour per vertex; the array length follows the vertex array, which Mesh.colors
			// requires.
			Color[] quadVertexColors = new Color[anchor.Length];
			for (int x = 0; x < quadVertexColors.Length; x++)
			{
				quadVertexColors[x] = _VertexColor;
			}
			m_Mesh.colors = quadVertexColors;
		}

		// mapping objects UVs
		m_Mesh.uv = anchor_UVsByPosition;
		
		// mapping atlas texture by UVs coordinates
		m_Mesh.uv1 = anchor_UVsByArea;

		// Set after the vertices so that indices 0 to 3 refer to existing vertices, even on a
		// newly created mesh.
		m_Mesh.triangles = triangles;
		// Normals and bounds are derived from the new positions, so they must come after the
		// vertices and triangles are assigned.
		m_Mesh.RecalculateNormals();
		m_Mesh.RecalculateBounds();
		
		m_Mesh.name = "IDT_QuadMesh";

		GetComponent<MeshFilter>().mesh = m_Mesh;
	}

	void OnDestroy()
	{
		// A mesh made with new Mesh() is not freed along with the GameObject, so it is destroyed
		// here.
		Destroy(m_Mesh);
	}
}
