/*
 * Draws a square pie-style progress fill as a four-triangle fan from a center vertex. Awake builds
 * the full square mesh and working copies; SetProgress collapses the outer vertices onto the
 * center, then restores one corner per completed quarter and slides the next vertex part way along
 * the current edge.
 */
using UnityEngine;

public class ProgressRing : MonoBehaviour {	
	MeshFilter m_MeshFilter;
	Mesh m_Mesh;
	
	/// <summary>
	/// Vertex 0 is the center, 1 to 4 the corners, and 5 repeats 1 so the last quarter can close
	/// the square.
	/// </summary>
	Vector3[] m_tFinalVertices = new Vector3[6];
	Vector2[] m_tFinalUVs = new Vector2[6];
	
	int[] m_tIndices = new int[]{0,1,2,
								 0,2,3,
								 0,3,4,
								 0,4,5};
	
	Vector3[] m_tTempVertices = new Vector3[6];
	Vector2[] m_tTempUVs = new Vector2[6];
	
	Vector2 m_vecUVCenter = new Vector2(0.5f,0.5f);
	
	float _fProgress;
	
	void Awake ()
	{	
		// Starts at -1 so the SetProgress(0) at the end of Awake is not skipped as unchanged.
		this._fProgress = -1.0f;
		
		this.m_MeshFilter = this.GetComponent<MeshFilter>();
		
		this.m_Mesh = new Mesh();
		
		this.m_tFinalVertices[0] = new Vector3( 0.0f, 0.0f, 0.0f);
		this.m_tFinalVertices[1] = new Vector3(-0.5f,-0.5f, 0.0f);
		this.m_tFinalVertices[2] = new Vector3(-0.5f, 0.5f, 0.0f);
		this.m_tFinalVertices[3] = new Vector3( 0.5f, 0.5f, 0.0f);
		this.m_tFinalVertices[4] = new Vector3( 0.5f,-0.5f, 0.0f);
		this.m_tFinalVertices[5] = new Vector3(-0.5f,-0.5f, 0.0f);
		
		this.m_tFinalUVs[0] = new Vector2(0.5f, 0.5f);
		this.m_tFinalUVs[1] = new Vector2(0.0f, 0.0f);
		this.m_tFinalUVs[2] = new Vector2(0.0f, 1.0f);
		this.m_tFinalUVs[3] = new Vector2(1.0f, 1.0f);
		this.m_tFinalUVs[4] = new Vector2(1.0f, 0.0f);
		this.m_tFinalUVs[5] = new Vector2(0.0f, 0.0f);
		
		this.m_Mesh.vertices = this.m_tFinalVertices;
		this.m_Mesh.uv = this.m_tFinalUVs;
		this.m_Mesh.normals = null;
		this.m_Mesh.colors = null;
		this.m_Mesh.SetTriangles(m_tIndices, 0);
		this.m_Mesh.RecalculateBounds();
		
		this.m_MeshFilter.mesh = this.m_Mesh;
		
		for(int nIndex=0; nIndex<6; ++nIndex)
		{
			this.m_tTempUVs[nIndex] = this.m_tFinalUVs[nIndex];
			this.m_tTempVertices[nIndex] = this.m_tFinalVertices[nIndex];
		}
		
		this.SetProgress(0.0f);
	}
	
	public void SetProgress(float progress)
	{
		if(this.m_Mesh == null)
			return;
		
		// The 0.99 cap keeps nNextStep at most 5; progress 1.0 would give 4 quarters and index 6.
		progress = Mathf.Clamp(progress, 0.0f, 0.99f);
		
		if(Mathf.Abs(progress - this._fProgress) > float.Epsilon)
		{
			this._fProgress = progress;
			
			// Vertices at the center make zero-area triangles, so untouched quarters draw nothing.
			for(int nIndex=1; nIndex<6; ++nIndex)
			{
				this.m_tTempUVs[nIndex] = this.m_vecUVCenter;
				this.m_tTempVertices[nIndex] = Vector3.zero;
			}
			
			if(this._fProgress >= float.Epsilon)
			{
				this.m_tTempUVs[1] = this.m_tFinalUVs[1];
				this.m_tTempVertices[1] = this.m_tFinalVertices[1];
				
				// E.g. 0.6 gives 2.4: vertices 0 to 3 are restored, so two quarters are full, and
				// vertex 4 goes 40% of the way from corner 3 to corner 4.
				float fProgress = this._fProgress * 4.0f;
				int nProgress = Mathf.FloorToInt(fProgress);
				
				if(nProgress > 0)
				{
					this.m_tTempUVs[0] = this.m_tFinalUVs[0];
					this.m_tTempUVs[1] = this.m_tFinalUVs[1];
					this.m_tTempUVs[2] = this.m_tFinalUVs[2];
					this.m_tTempVertices[0] = this.m_tFinalVertices[0];
					this.m_tTempVertices[1] = this.m_tFinalVertices[1];
					this.m_tTempVertices[2] = this.m_tFinalVertices[2];
					
					for(int nIndex=2; nIndex<=nProgress; ++nIndex)
					{
						int nVertexIndex = nIndex+1;
						this.m_tTempUVs[nVertexIndex] = this.m_tFinalUVs[nVertexIndex];
						this.m_tTempVertices[nVertexIndex] = this.m_tFinalVertices[nVertexIndex];
					}
				}
				
				fProgress = fProgress%1.0f;
				int nCurrentStep = nProgress+1;
				int nNextStep = nProgress+2;
				
				this.m_tTempUVs[nNextStep] = Vector2.Lerp(m_tFinalUVs[nCurrentStep], m_tFinalUVs[nNextStep], fProgress);
				// The 2D Lerp drops z, which is zero for every vertex here.
				this.m_tTempVertices[nNextStep] = Vector2.Lerp(m_tFinalVertices[nCurrentStep], m_tFinalVertices[nNextStep], fProgress);
			}
			
			this.m_Mesh.vertices = this.m_tTempVertices;
			this.m_Mesh.uv = this.m_tTempUVs;
			this.m_Mesh.SetTriangles(m_tIndices, 0);
			this.m_MeshFilter.mesh = this.m_Mesh;
		}
	}
}
