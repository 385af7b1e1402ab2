/*
 * Builds a flat 16-vertex mesh laid out as a 4x4 grid, so a bordered panel can stretch its middle
 * while the corner cells keep a fixed size. Build allocates the arrays, fills the triangle indices
 * and replaces any previous mesh. It then calls UpdateSize for vertex positions and UpdateUVs for
 * texture coordinates before handing the mesh to the MeshFilter. UpdateSize and UpdateUVs write
 * into the shared arrays and the mesh field, so they need Build to have run first.
 */
using UnityEngine;

///<summary>
/// http://wiki.unity3d.com/index.php/Rounded_Corners_GUI_Panel
///</summary>
[AddComponentMenu("Scripts/GUI/BorderedGUI")]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class BorderedGUI : MonoBehaviour 
{
	/// <summary>
	/// Corner cell size in mesh units, used as the inner grid-line offsets in UpdateSize.
	/// </summary>
	public Vector2 _BorderSize;
	/// <summary>
	/// Corner cell size in UV units, used the same way in UpdateUVs.
	/// </summary>
	public Vector2 _BorderSizeUV;
	/// <summary>
	/// Texture region covered by the panel; UpdateUVs measures its Y from the top as 1 - y.
	/// </summary>
	public Vector2 _UvStart = new Vector2(0.0f, 0.0f);
	public Vector2 _UvSize = new Vector2(0.0f, 0.0f);

	
	/// <summary>
	/// Selects which point of the panel Pozycja refers to; UpdateSize shifts every vertex by this
	/// choice.
	/// </summary>
	public enum eZaczepienie
	{
		LewyGorny,
		PrawyGorny,
		LewyDolny,
		PrawyDolny,
		Center
	}

	public eZaczepienie Zaczepienie;

	[HideInInspector]
	public Vector2 Pozycja = new Vector2(0.0f, 0.0f);
	/// <summary>
	/// Full panel size; if a component is under twice _BorderSize, the inner grid lines cross and
	/// the middle cells get negative size.
	/// </summary>
	public Vector2 Wymiary = new Vector2(0.0f, 0.0f);

	// shape details
	protected Vector3[] newVertices;
	protected Vector3[] newNormals;
	protected int[] newTriangles;
	protected Vector2[] newUVs;

	protected Mesh mesh;
	protected float org_pos;

	/// <summary>
	/// Setting this rebuilds the whole mesh rather than only moving vertices.
	/// </summary>
	public float Szerokosc
	{
		get{ return Wymiary.x; }
		set { Wymiary.x = value; Build (); }
	}
	
	protected MeshFilter m_COMeshFilter;

	private void Awake()
	{
		// Cached before Build, which assigns the finished mesh to it.
		m_COMeshFilter = GetComponent<MeshFilter>();
		Build ();
	}

	public virtual void Build ()
	{
		// Create mesh data - in this case a plain with nice default UVs for a full texture
		newVertices = new Vector3[16];
		newNormals = new Vector3[16];
		newUVs = new Vector2[16];
		newTriangles = new int[54];
		

		int v = 0;
		// Each pass fills one row of three cells between grid rows i and i+1 (vertices 4i to
		// 4i+7), with two triangles per cell: 3 rows x 3 cells x 2 triangles x 3 indices = 54; for
		// i = 0 the first cell uses 0-5-1 and 0-4-5.
		for( int i = 0; i != 3; ++i) 
		{
			newTriangles [v++] = 0+i*4;
			newTriangles [v++] = 5+i*4;
			newTriangles [v++] = 1+i*4;

			newTriangles [v++] = 0+i*4;
			newTriangles [v++] = 4+i*4;
			newTriangles [v++] = 5+i*4;

			
			newTriangles [v++] = 1+i*4;
			newTriangles [v++] = 6+i*4;
			newTriangles [v++] = 2+i*4;

			newTriangles [v++] = 1+i*4;
			newTriangles [v++] = 5+i*4;
			newTriangles [v++] = 6+i*4;
			

			newTriangles [v++] = 2+i*4;
			newTriangles [v++] = 7+i*4;
			newTriangles [v++] = 3+i*4;

			newTriangles [v++] = 2+i*4;
			newTriangles [v++] = 6+i*4;
			newTriangles [v++] = 7+i*4;
		}

		// Frees the previous mesh so repeated Build calls do not pile up meshes; DestroyImmediate
		// is used outside play mode because Destroy is not allowed there.
		if (mesh != null)
		{
			if( Application.isPlaying )
                Destroy(mesh);
			else
                DestroyImmediate(mesh);
			mesh = null;
		}

		mesh = new Mesh();
		mesh.vertices  = newVertices;
		mesh.normals = newNormals;

		// Both calls write straight into mesh, so they must come after it is created.
		UpdateSize();
		UpdateUVs();

		mesh.subMeshCount = 1;
		mesh.SetTriangles( newTriangles, 0);

		// White vertex colours for all 16 vertices, so shaders that multiply by vertex colour show
		// the texture unchanged.
		Color[] colors = new Color[mesh.vertexCount];
		for (int i = 0; i < mesh.vertexCount; ++i)
		{
			colors[i] = Color.white;
		}
		mesh.colors = colors;
		
		mesh.RecalculateBounds();

        // Set up game object with mesh;
		m_COMeshFilter.mesh = mesh;
	}

	/// <summary>
	/// Row 0 of the vertices (y = 0) gets the highest V, and V falls toward row 3; with _UvStart
	/// (0,0), _UvSize (0.5,0.5) and _BorderSizeUV (0.1,0.1), rows get V 1, 0.9, 0.6, 0.5 and
	/// columns get U 0, 0.1, 0.4, 0.5.
	/// </summary>
	public virtual void UpdateUVs()
	{
		// I do not understand why calculating UVs are so tricky
		// along X axis everything is OK, but along Y axis there is a problem
		// I had to use tricks like this one - 1.0 - _UmStart.y
		// to make it all work

		float r = 1.0f - _UvStart.y;

		newUVs[0] =  new Vector2(	_UvStart.x, 		r);
		newUVs[1] =	 new Vector2(	_UvStart.x + 		_BorderSizeUV.x, r);
		newUVs[2] =	 new Vector2(	_UvStart.x + _UvSize.x - _BorderSizeUV.x, 		r);
		newUVs[3] =	 new Vector2(	_UvStart.x + _UvSize.x, 		r);

		r = 1.0f - _UvStart.y - _BorderSizeUV.y;

		newUVs[4] =	 new Vector2(	_UvStart.x, r);
		newUVs[5] =  new Vector2(	_UvStart.x + _BorderSizeUV.x, 		r);
		newUVs[6] =	 new Vector2(	_UvStart.x + _UvSize.x - _BorderSizeUV.x, 		r);
		newUVs[7] =	 new Vector2(	_UvStart.x + _UvSize.x, r);

		r = 1.0f - _UvStart.y - _UvSize.y + _BorderSizeUV.y;

		newUVs[8] =	 new Vector2(	_UvStart.x, 		r);
		newUVs[9] =  new Vector2(	_UvStart.x + _BorderSizeUV.x, 		r);
		newUVs[10] =new Vector2(	_UvStart.x + _UvSize.x - _BorderSizeUV.x, 	r);
		newUVs[11] =new Vector2(	_UvStart.x + _UvSize.x, 	r);


		r = 1.0f - _UvStart.y - _UvSize.y;
		newUVs[12] =new Vector2(	_UvStart.x , r);
		newUVs[13] =new Vector2(	_UvStart.x + _BorderSizeUV.x, 	r);
		newUVs[14] =new Vector2(	_UvStart.x + _UvSize.x - _BorderSizeUV.x, r);
		newUVs[15] =new Vector2(	_UvStart.x + _UvSize.x, r);

		mesh.uv = newUVs;
	}

	/// <summary>
	/// Columns sit at 0, _BorderSize.x, Wymiary.x - _BorderSize.x and Wymiary.x, and rows use the
	/// same pattern in Y; with Wymiary (10,4) and _BorderSize (1,1) that gives columns 0, 1, 9, 10
	/// and rows 0, 1, 3, 4.
	/// </summary>
	public virtual void UpdateSize()
	{
		float r;

		r = 0.0f;
		
		newVertices [0] = new Vector3(0.0f, r, 0.0f);
		newVertices [1] = new Vector3(_BorderSize.x, r, 0.0f);
		newVertices [2] =new Vector3(Wymiary.x-_BorderSize.x, r, 0.0f);
		newVertices [3] =new Vector3(Wymiary.x, r, 0.0f);

		r =  _BorderSize.y;

		newVertices [4] = new Vector3(0.0f, r, 0.0f);
		newVertices [5] = new Vector3(_BorderSize.x, r, 0.0f);
		newVertices [6] =new Vector3(Wymiary.x-_BorderSize.x, r, 0.0f);
		newVertices [7] =new Vector3(Wymiary.x, r, 0.0f);

		r = Wymiary.y-_BorderSize.y;
		
		newVertices [8] = new Vector3(0.0f, r, 0.0f);
		newVertices [9] = new Vector3(_BorderSize.x, r, 0.0f);
		newVertices [10] =new Vector3(Wymiary.x-_BorderSize.x, r, 0.0f);
		newVertices [11] =new Vector3(Wymiary.x, r, 0.0f);

		r = Wymiary.y;
		
		newVertices [12] = new Vector3(0.0f, r, 0.0f);
		newVertices [13] = new Vector3(_BorderSize.x, r, 0.0f);
		newVertices [14] =new Vector3(Wymiary.x-_BorderSize.x, r, 0.0f);
		newVertices [15] =new Vector3(Wymiary.x, r, 0.0f);



	
		Vector2 NPozycja = Pozycja;

		// LewyGorny has no case, so Pozycja is used unchanged; with Center, Pozycja (0,0) and
		// Wymiary (10,4), every vertex shifts by (-5,-2).
		switch (Zaczepienie)
		{
			case eZaczepienie.Center:
				NPozycja.x -= Wymiary.x / 2.0f;
				NPozycja.y -= Wymiary.y / 2.0f;
				break;

			case eZaczepienie.PrawyGorny:
				NPozycja.x -= Wymiary.x;
				break;

			case eZaczepienie.LewyDolny:
				NPozycja.y -= Wymiary.y;
				break;

			case eZaczepienie.PrawyDolny:
				NPozycja.x -= Wymiary.x;
				NPozycja.y -= Wymiary.y;
				break;


		}

		for (int i = 0; i != 16; ++i)
		{
			newVertices [i].x += NPozycja.x;
			newVertices [i].y += NPozycja.y;
		}

		mesh.vertices  = newVertices;
	}

	void OnDrawGizmos()
	{

	}
}
