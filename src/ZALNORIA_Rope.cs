/*
 * Builds a tube mesh around a spline shaped by control objects. While the stage has started, each
 * Update takes control positions relative to this object, moves the spline's nodes to them,
 * rebuilds the spline, then samples rings of vertices along it for the mesh. Triangles are built
 * once in Awake and UVs are uploaded once on the first frame; later frames change only vertices
 * and normals.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class ZALNORIA_Rope : MonoBehaviour {

	public float Grubosc = 1;
	public int SectionsNumber = 10;
	/// <summary>
	/// Segments per ring; each ring has Resolution+1 vertices, the last repeating the first
	/// position with UV x of 1 so the texture wraps around.
	/// </summary>
	private int Resolution = 4;
	private int vertices_needed;
	private int vertices_no;
	private int triangles_no;
	private int active_sections_no;

	private Vector3[] vertices;
	private Vector3[] normals;
	private Vector2[] UVs;
	private int[] triangles;

	private Mesh mesh;
	private MeshFilter mesh_filter_component;

	private bool updateUV = true;
	private bool updateTriangles = true;
	private float spine_step;

	public AnimationCurve Radius;

	public IDT_RNS Spline; // RNS - rotation normal scale

	public Transform[] ExternalCtrls; // array of references to the control objects. Should be given as an UnityEditor link, not code.
	private Vector3[] Ctrls;
	private int IloscZgiec;
	private Vector3[] random_axis;
	private float[] random_angle;
	void Awake()
	{
		IloscZgiec = ExternalCtrls.Length;
		Ctrls = new Vector3[IloscZgiec];
		
		// With 10 sections and Resolution 4 this allocates 11*5 = 55 slots; GenerateSections fills
		// SectionsNumber rings of 5.
		vertices_needed = (SectionsNumber+1)*(Resolution+1);    // we need 4 vertices per section (square) and one more set for the end;
		vertices = new Vector3[vertices_needed];
		UVs = new Vector2[vertices_needed];
		
		// Six indices per quad between consecutive rings: 9*4*6 = 216 for the defaults.
		triangles = new int[(SectionsNumber-1)*Resolution*2*3];
		mesh = new Mesh();

		buildTriangles();
	}
	
	//Use this for initialization
	void Start () {
		mesh_filter_component = GetComponent(typeof(MeshFilter)) as MeshFilter;
		mesh_filter_component.mesh = mesh;
		Spline.Init();
	}

	//Update is called once per frame
	void Update () {
		if(Stage.singleton.isStarted())
		{
			for (int i = 0; i != ExternalCtrls.Length; i++)
			{
				// Offsets from this object's world position; its rotation and scale are not taken
				// out.
				Ctrls[i] = ExternalCtrls[i].position - transform.position;
			}
			AnimateAndDraw();
		}
	}

	void AnimateAndDraw()
	{
		for(int i = 0; i!= IloscZgiec; ++i)
		{
			Spline.MoveNode(i, Ctrls[i]);
		}
		Spline.BuildSpline();
		BuildBranch(new Vector3(0,1,0));
		Spline.GenerateMesh();
	}

	public void BuildBranch(Vector3 dir)
	{
		GenerateSections();// generate sections for the spline
		
		// Vertices go in before triangles so that, on the first call, SetTriangles finds every
		// index within the vertex count.
		mesh.vertices = vertices;
		mesh.RecalculateNormals();
		
		if (updateUV)
		{
			updateUV = false;			
			mesh.uv = UVs;
		}
		
		if (updateTriangles)
		{
			updateTriangles = false;
			mesh.SetTriangles(triangles,0);
		}

	}

	public float GetRadiusAtPoint(float unit_pos)
	{
		return this.Radius.Evaluate(unit_pos);
	}

	public Vector3 GetDirAtPoint(float unit_pos)
	{

		Vector3 p1 = Spline.GetPosition(unit_pos);
		Vector3 p2 = Spline.GetPosition(unit_pos+0.05f);

		Vector3 normal = (p2-p1).normalized;
		Vector3 final_dir = normal;

		// Tilts the tangent 30 to 60 degrees about Z, then twists it about the tangent by
		// (unit_pos*5 ± 0.4)*450 degrees, 270 to 630 at unit_pos 0.2; results differ on every
		// call.
		final_dir = Quaternion.AngleAxis(50+Random.Range(-20f,10f) , Vector3.forward)*final_dir;

		final_dir = Quaternion.AngleAxis((unit_pos*5+Random.Range(-0.4f,0.4f))*450 , normal ) * final_dir;

		return final_dir;
	}

	private void GenerateSections()
	{
		float current_pos = 0;
		vertices_no = 0;
		triangles_no = 0;
		// Needs SectionsNumber of at least 2; with 10, rings sit at 0, 1/9, ..., 1 along the
		// spline.
		spine_step = 1.0f / (SectionsNumber-1);

		Vector3 norm,pos;
		// wstepna konfiguracja
		pos = Spline.GetPosition (current_pos);
		Vector3 pos_next = Spline.GetPosition(current_pos+spine_step);
		float pos_radius = Radius.Evaluate(current_pos);
		norm = pos_next-pos;
		norm.z = 0;
		norm.Normalize();
		addSection(pos,norm,pos_radius,current_pos);
		
		
		// standardowa petla
		for(int i=0; i!=SectionsNumber-1; i++)
		{
			current_pos += spine_step;
			pos_next = Spline.GetPosition(current_pos);
			pos_radius = Radius.Evaluate(current_pos);
			norm = pos_next-pos;
			norm.Normalize();
			addSection(pos_next,norm,pos_radius,current_pos);
			pos = pos_next;
		}
		
	}
	
	
	/// <summary>
	/// Tworzy segment sekcji o zadanej pozycji i promieniu
	/// </summary>
	private void addSection(Vector3 position, Vector3 slope, float radius,float unit_pos)
	{
		
		Vector3 vtx;
		Vector2 uvs;
		uvs = new Vector2();
		vtx = new Vector3(0,0,0);
		
		Quaternion rot;
		rot = new Quaternion();
		rot.SetFromToRotation(Vector3.up,slope);
		
		// Each ring is a circle perpendicular to the slope around position, its radius the curve
		// value times Grubosc.
		for (int i=0; i!=Resolution+1;i++)
		{
			float i_float = i;
			i_float/=Resolution;
			vtx.x = Mathf.Cos(i_float*Mathf.PI*2)*radius*Grubosc;
			vtx.y = 0;
			vtx.z = Mathf.Sin(i_float*Mathf.PI*2)*radius*Grubosc;
			vtx = rot*vtx + position;
			
			vertices[vertices_no] = vtx;
			
			if (updateUV)
			{
				uvs.x = i_float*1.0f;
				uvs.y = unit_pos;
				UVs[vertices_no] = uvs;
			}
			
			vertices_no++;
		}
		
	}
	

	/// <summary>
	/// Sets the triangles' pattern
	/// </summary>
	private void buildTriangles()
	{
		int offset = 0;
		int v,v1,v2;
		for (int face=0; face!=SectionsNumber-1;face++)
		{
			for (int i=0; i!=Resolution; i++)
			{
				// v1 is always i+1, and v1+Resolution is vertex i of the next ring: with
				// Resolution 4, face 0, i 0 gives triangles 0,1,5 and 6,5,1.
				v = i;
				v1 = (i+1)%(Resolution+1);
				v2 = v1+Resolution;
				triangles[triangles_no++] = offset+v;
				triangles[triangles_no++] = offset+v1;
				triangles[triangles_no++] = offset+v2;
				
				v = (i+1)%(Resolution+1);
				v1 = v + Resolution;
				v2 = v1+1 ;
				triangles[triangles_no++] = offset+v2;
				triangles[triangles_no++] = offset+v1;
				triangles[triangles_no++] = offset+v;
			}
			offset +=(Resolution+1);
		}
	}
}
