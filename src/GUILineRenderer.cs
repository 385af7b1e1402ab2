/*
 * Draws a line through a list of points as a flat ribbon mesh, one separate quad per segment, with
 * the width scaled at each point. SetPoints rebuilds the whole mesh, including UVs and triangles,
 * only when the point count changes. Otherwise it rewrites vertex positions in the cached arrays,
 * which saves reallocating them every frame. The object stays hidden until at least two points are
 * given.
 */
using UnityEngine;
using System.Collections.Generic;


public class GUILineRenderer : MonoBehaviour {

	private Mesh           m_Mesh;
	private MeshFilter     m_COMeshFilter;
	
	private Vector3 []     m_Vertices;
	private int []         m_Triangles;
	
	private int            m_nPoints;
	
	public float _LineWidth = 1.0f;
	
	
	public class GUILinePoint 
	{
		public Vector3 pos;
		public float width;
		
		public GUILinePoint (Vector3 p, float w)
		{
			pos = p;
			width = w;
		}
	}
	
	void Awake()
	{
		// Starts hidden so nothing draws until SetPoints gets a usable list.
		gameObject.SetActive(false);
		m_COMeshFilter = GetComponent<MeshFilter>();
		
	}

	public void SetPoints(List<GUILinePoint> vPoints)
	{
		if(vPoints.Count > 1)
		{
			gameObject.SetActive(true);
			
			// A new point count means the array sizes change, so a full rebuild is needed. With
			// the same count, only positions move.
			if(vPoints.Count != m_nPoints)
			{
				RebuildMesh(vPoints);
			}
			else
			{
				Vector3 vDir, inv;
				int iPoint = 0;
				for (int i = 0; i < vPoints.Count - 1; ++i)
				{
					vDir = vPoints[i+1].pos - vPoints[i].pos;
					// Rotating the segment 90° about Y gives the sideways offset. For a segment
					// from (0,0,0) to (2,0,0), with _LineWidth 1 and width 0.5, the quad corners
					// are (0,0,-0.5), (2,0,-0.5), (0,0,0.5) and (2,0,0.5). A zero-length segment
					// normalizes to zero and collapses its quad.
					vDir = Quaternion.Euler(0.0f, 90.0f, 0.0f) * vDir;
					vDir = vDir.normalized * _LineWidth;
					inv = vDir * -1.0f;
					
					iPoint= i*4;
					
					m_Vertices[0 + iPoint] = vPoints[i].pos + vDir * vPoints[i].width; 
					m_Vertices[1 + iPoint] = vPoints[i+1].pos + vDir * vPoints[i+1].width;
					m_Vertices[2 + iPoint] = vPoints[i].pos + inv  * vPoints[i].width; 
					m_Vertices[3 + iPoint] = vPoints[i+1].pos + inv  * vPoints[i+1].width;
				}
				m_Mesh.vertices = m_Vertices;
				m_Mesh.triangles = m_Triangles;
				
				m_Mesh.RecalculateBounds();
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	void RebuildMesh (List<GUILinePoint> vPoints)
	{
		m_nPoints = vPoints.Count;
		
		// Segments do not share vertices: three points give 2 quads, which means 8 vertices and 12
		// triangle indices.
		Vector3 [] vertices = new Vector3[(vPoints.Count-1) * 4 ];
		Vector2 [] uvs = new Vector2[(vPoints.Count-1) * 4 ];
		int [] triangles = new int[(vPoints.Count-1) * 6];
		
		Vector3 vDir, inv;
		
		
		int nVertex = 0;
		int nTriangle = 0;
		for (int i = 0; i < vPoints.Count - 1; ++i)
		{
			vDir = vPoints[i+1].pos - vPoints[i].pos;
			vDir = Quaternion.Euler(0.0f, 90.0f, 0.0f) * vDir;
			vDir = vDir.normalized * _LineWidth;
			inv = vDir * -1.0f;
			
			nVertex = i * 4;
			nTriangle = i * 6;
			vertices[0 + nVertex] = vPoints[i].pos + vDir * vPoints[i].width; 
			vertices[1 + nVertex] = vPoints[i+1].pos + vDir * vPoints[i+1].width;
			vertices[2 + nVertex] = vPoints[i].pos + inv  * vPoints[i].width; 
			vertices[3 + nVertex] = vPoints[i+1].pos + inv  * vPoints[i+1].width;
		
			uvs[0 + nVertex] = new Vector2(0,1);
			uvs[1 + nVertex] = new Vector2(1,1);
			uvs[2 + nVertex] = new Vector2(0,0);
			uvs[3 + nVertex] = new Vector2(1,0);
			
			// The indices are filled backwards, giving triangles (2,3,1) and (2,1,0). This order
			// sets the winding, and with it the side the quad faces.
			triangles[5 + nTriangle] = 0 + nVertex;
			triangles[4 + nTriangle] = 1 + nVertex;
			triangles[3 + nTriangle] = 2 + nVertex;
			
			triangles[2 + nTriangle] = 1 + nVertex;
			triangles[1 + nTriangle] = 3 + nVertex;
			triangles[0 + nTriangle] = 2 + nVertex;
		}
		
		if (!m_Mesh)
		{
			m_Mesh = new Mesh();
		}
		
		m_Mesh.vertices = vertices;
		m_Mesh.uv = uvs;
		m_Mesh.triangles = triangles;
		
		m_Mesh.RecalculateNormals();
		m_Mesh.RecalculateBounds();
		
		m_Mesh.name = "GUI_LINE";
		m_COMeshFilter.mesh = m_Mesh;
	
		// These arrays are kept so the same-count path in SetPoints can overwrite them in place.
		m_Vertices = vertices;
		m_Triangles = triangles;
	}


	void OnDestroy ()
	{
		// A mesh created in code is not freed along with its GameObject, so it is destroyed here
		// explicitly.
		Destroy(m_Mesh);
	}

}
