// CombineMesh: merges the static meshes of a map tile that share a material into one mesh each
// (a child "Combined" object of the tile), and switches the merged renderers off. Meshes under a
// Rigidbody or an Enemy (things that move) and meshes with several materials are left alone.
using System.Collections.Generic;
using UnityEngine;

public class CombineMesh : TSingleton<CombineMesh>
{
	/// <summary>
	/// The limit works in two places. A mesh with more vertices than this is skipped. A batch is
	/// closed when adding a mesh would pass it: 60000 vertices in the batch plus a 6000-vertex mesh
	/// makes 66000, so the mesh starts a new batch.
	/// </summary>
	private const int MAX_VERTICES = 65000;		// 16-bit indices

	/// <summary>
	/// The vertex, normal and UV lists grow together, so index i in each belongs to the same
	/// vertex. The layer comes from the first mesh put in the batch.
	/// </summary>
	private class Batch
	{
		public List<Vector3> m_vVertices = new List<Vector3>();
		public List<Vector3> m_vNormals = new List<Vector3>();
		public List<Vector2> m_vUV = new List<Vector2>();
		public List<int> m_vTriangles = new List<int>();
		public List<Renderer> m_vRenderers = new List<Renderer>();
		public int m_nLayer;
	}

	public void Combine(MeshFilter[] filters, Transform root)
	{
		if (filters == null || root == null)
		{
			return;
		}

		// One material can own several batches when it has more vertices than one batch can hold;
		// only the last batch of each list takes new meshes.
		Dictionary<Material, List<Batch>> batches = new Dictionary<Material, List<Batch>>();

		foreach (MeshFilter mf in filters)
		{
			if (mf == null)
			{
				continue;
			}

			Mesh mesh = mf.sharedMesh;
			Renderer rend = mf.GetComponent<Renderer>();
			// Meshes with more than one submesh are left out, because a batch carries only one
			// material and one triangle list.
			if (mesh == null || rend == null || !rend.enabled || rend.sharedMaterial == null || mesh.subMeshCount > 1)
			{
				continue;
			}

			// Things that move stay as they are.
			if (mf.GetComponentInParent<Rigidbody>() != null || mf.GetComponentInParent<Enemy>() != null)
			{
				continue;
			}

			Vector3[] vVertices = mesh.vertices;
			if (vVertices.Length == 0 || vVertices.Length > MAX_VERTICES)
			{
				continue;
			}

			List<Batch> list;
			if (!batches.TryGetValue(rend.sharedMaterial, out list))
			{
				list = new List<Batch>();
				batches.Add(rend.sharedMaterial, list);
			}

			// Only the last batch is checked, so an earlier batch that still has room is not
			// filled again.
			Batch batch = list.Count > 0 ? list[list.Count - 1] : null;
			if (batch == null || batch.m_vVertices.Count + vVertices.Length > MAX_VERTICES)
			{
				batch = new Batch();
				batch.m_nLayer = mf.gameObject.layer;
				list.Add(batch);
			}

			AddMesh(batch, mesh, vVertices, mf.transform, root);
			batch.m_vRenderers.Add(rend);
		}

		foreach (KeyValuePair<Material, List<Batch>> pair in batches)
		{
			foreach (Batch batch in pair.Value)
			{
				// A single mesh gains nothing from merging.
				if (batch.m_vRenderers.Count < 2)
				{
					continue;
				}
				// Source renderers are switched off only here, so a batch with a single mesh stays
				// as it was.
				CreateCombined(batch, pair.Key, root);
			}
		}
	}

	private void AddMesh(Batch batch, Mesh mesh, Vector3[] vVertices, Transform source, Transform root)
	{
		// Each triangle index is shifted by the count of vertices already in the batch: with 24
		// vertices there, index 3 becomes 27.
		int nBase = batch.m_vVertices.Count;
		Vector3[] vNormals = mesh.normals;
		Vector2[] vUV = mesh.uv;

		for (int i = 0; i < vVertices.Length; ++i)
		{
			// Each vertex goes to world space and then into the root's local space, so it lines up
			// with the Combined object at the root's own transform.
			batch.m_vVertices.Add(root.InverseTransformPoint(source.TransformPoint(vVertices[i])));
			// Where normals or UVs are missing, Vector3.up and zero fill in, which keeps the lists
			// the same length.
			Vector3 vNormal = i < vNormals.Length ? vNormals[i] : Vector3.up;
			batch.m_vNormals.Add(root.InverseTransformDirection(source.TransformDirection(vNormal)).normalized);
			batch.m_vUV.Add(i < vUV.Length ? vUV[i] : Vector2.zero);
		}

		int[] vTriangles = mesh.triangles;
		for (int i = 0; i < vTriangles.Length; ++i)
		{
			batch.m_vTriangles.Add(nBase + vTriangles[i]);
		}
	}

	private void CreateCombined(Batch batch, Material material, Transform root)
	{
		Mesh mesh = new Mesh();
		mesh.vertices = batch.m_vVertices.ToArray();
		mesh.normals = batch.m_vNormals.ToArray();
		mesh.uv = batch.m_vUV.ToArray();
		mesh.triangles = batch.m_vTriangles.ToArray();
		mesh.RecalculateBounds();

		GameObject go = new GameObject("Combined");
		go.layer = batch.m_nLayer;
		// The identity local transform under the root matches the space the vertices were
		// converted into.
		go.transform.parent = root;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;

		MeshFilter filter = go.AddComponent<MeshFilter>();
		filter.sharedMesh = mesh;
		MeshRenderer rend = go.AddComponent<MeshRenderer>();
		rend.sharedMaterial = material;

		// The source renderers are disabled, not destroyed; their objects stay in the scene.
		foreach (Renderer source in batch.m_vRenderers)
		{
			source.enabled = false;
		}
	}
}
