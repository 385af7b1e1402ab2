/*
 * Builds a cubic Hermite spline through this object's children in child order and samples it with
 * a 0 to 1 parameter; it can also extrude the spline into a flat ribbon mesh. Init recreates the
 * nodes from the children's world positions and stores each chord length to the next node.
 * BuildSpline then sets the tangents, and CalcMatrixNode bakes each segment into a coefficient
 * matrix. GetPosition maps the parameter onto a segment by accumulated chord length and evaluates
 * that segment's matrix. Generate and OnDrawGizmos call Init first, so they follow the current
 * child positions.
 */
using UnityEngine;

/// <summary>
/// One node: velocity is its tangent, scaled by the segment length only when the matrix is built;
/// distance is the straight line to the next node (zero on the last node); matrix holds the
/// segment's cubic coefficients as columns.
/// </summary>
[System.Serializable]
public class IDT_RNSData
{
	public Vector3 position;
	public Vector3 velocity;
	public float distance;
	public Matrix4x4 matrix;
}

public class IDT_RNS : MonoBehaviour
{
	public bool _DrawPath = true;
	public bool _DrawNodes = true;

	[Range(0, 5)]
	public int _SmoothIterations;

	public Color m_drawColor = Color.green;

	IDT_RNSData[] m_Nodes = new IDT_RNSData[0];

	float m_fTestPosition;
	/// <summary>
	/// Sum of all chord lengths; GetPosition multiplies the parameter by it.
	/// </summary>
	float maxDistance;

	int nodeCount;
	Matrix4x4 hermite;

	public bool _GenerateMeshOnStart = false;

	#region Additional

	public float _MeshWidth = 0.1f;
	public float _MeshStep = 0.1f;
	public IDT_Enums.ERNSMapping _TextureMapping;
	public Rect _Section1UV;
	public Rect _Section2UV;
	public int _Section2Interval;

	private Mesh m_Mesh;

	public float MaxDistance
	{
		get
		{
			return maxDistance;
		}
	}

	#endregion

	void Awake()
	{
		Init();

		if(_GenerateMeshOnStart)
		{
			GenerateMesh();
		}
	}

	/// <summary>
	/// Builds the coefficient matrix on the fly from explicit endpoints and tangents instead of
	/// reading a baked node matrix.
	/// </summary>
	Vector3 GetPositionOnCubic(Vector3 startPos, Vector3 startVel, Vector3 endPos, Vector3 endVel, float time)
	{
		Matrix4x4 input;

		input = new Matrix4x4();
		input.SetRow(0, startPos);
		input.SetRow(1, endPos);
		input.SetRow(2, startVel);
		input.SetRow(3, endVel);

		input = hermite * input;

		var times = new Vector4(time * time * time, time * time, time, 1);
		
		return input.transpose * times;
	}
	
	Vector3 GetPositionOnCubic(IDT_RNSData node, float time)
	{
		var times = new Vector4(time * time * time, time * time, time, 1);

		// Time is the local 0 to 1 parameter within this node's segment; the Vector4 product loses
		// its w component on conversion to Vector3.
		return node.matrix * times;
	}

	void CalcMatrixNode(IDT_RNSData currNode, IDT_RNSData nextNode)
	{
		// Both tangents are scaled by this segment's chord length, so their size matches a segment
		// whose parameter runs from 0 to 1.
		Vector3 vel1 = currNode.velocity * currNode.distance;
		Vector3 vel2 = nextNode.velocity * currNode.distance;

		currNode.matrix = new Matrix4x4();
		currNode.matrix.SetRow(0, currNode.position);
		currNode.matrix.SetRow(1, nextNode.position);
		currNode.matrix.SetRow(2, vel1);
		currNode.matrix.SetRow(3, vel2);

		// Transposing puts the coefficients into columns, so multiplying by (t³, t², t, 1) sums
		// them directly.
		currNode.matrix = (hermite * currNode.matrix).transpose;
	}

	public void Init()
	{
		// Hermite basis: multiplied with rows P0, P1, T0 and T1, it gives the coefficients of t³,
		// t², t and 1.
		hermite.SetRow(0, new Vector4(2, -2, 1, 1));
		hermite.SetRow(1, new Vector4(-3, 3, -2, -1));
		hermite.SetRow(2, new Vector4(0, 0, 1, 0));
		hermite.SetRow(3, new Vector4(1, 0, 0, 0));

		// The array is replaced on every call, so positions set through MoveNode do not survive
		// the next Init.
		m_Nodes = new IDT_RNSData[transform.childCount];

		nodeCount = 0;

		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i) as Transform;
			AddNode(child.position);
		}

		// With zero or one child there is no segment, and tangents and matrices stay unset.
		if (nodeCount > 1)
		{
			BuildSpline();

			// Generate matrix by nodes
			for (int i = 0; i < m_Nodes.Length-1; i++)
			{
				CalcMatrixNode(m_Nodes[i], m_Nodes[i + 1]);
			}
		}
	}

	private void AddNode(Vector3 pos)
	{
		var splineNode = new IDT_RNSData();
		if (nodeCount == 0)
		{
			maxDistance = 0f;
		}
		else
		{
			// Each new node fills in the previous node's chord length: nodes (0,0,0) and (3,4,0)
			// give distance 5 and a maxDistance of 5.
			m_Nodes[nodeCount - 1].distance = (m_Nodes[nodeCount - 1].position - pos).magnitude;
			maxDistance += m_Nodes[nodeCount - 1].distance;
		}

		splineNode.position = pos;
		m_Nodes[nodeCount] = splineNode;
		nodeCount++;
	}

	public void MoveNode(int id, Vector3 pos)
	{
		if (id < 0 || id >= m_Nodes.Length)
		{
			return;
		}

		// Only the position changes; distance, tangent and matrix keep their old values.
		m_Nodes[id].position = pos;
	}

	public void BuildSpline()
	{
		// Interior tangent: the unit direction to the next node minus the unit direction to the
		// previous node, normalised, so it bisects the turn. For the nodes (0,0,0), (2,0,0) and
		// (4,0,0), node 1 gets (1,0,0).
		for (int i = 1; i < nodeCount - 1; i++)
		{
			Vector3 dif1 = m_Nodes[i + 1].position - m_Nodes[i].position;
			Vector3 dif2 = m_Nodes[i - 1].position - m_Nodes[i].position;
			dif1.Normalize();
			dif2.Normalize();
			m_Nodes[i].velocity = dif1 - dif2;
			m_Nodes[i].velocity.Normalize();
		}

		// Set after the interior tangents: the start uses node 1's tangent and the end uses node
		// n-2's, which with two nodes is the start just computed. In the straight example the
		// start is ((3,0,0) − (1,0,0)) × 0.5 = (1,0,0).
		m_Nodes[0].velocity = GetStartVelocity(0);
		m_Nodes[nodeCount - 1].velocity = GetEndVelocity(nodeCount - 1);

		for(int i = 0; i < _SmoothIterations; i++)
		{
			Smooth();
		}
	}

	void Smooth()
	{
		Vector3 vel;
		// Writes lag one node behind through history, so each tangent in a pass is computed from
		// its neighbours' values from the previous pass.
		Vector3 history = GetStartVelocity(0);
		for (int i = 1; i < nodeCount - 1; i++)
		{
			// Distance-weighted blend of the incoming and outgoing estimates: with d(i-1) = 1 and
			// d(i) = 3, the incoming estimate weighs 3/4 and the outgoing one 1/4.
			vel = GetEndVelocity(i) * m_Nodes[i].distance + GetStartVelocity(i) * m_Nodes[i - 1].distance;
			vel /= m_Nodes[i - 1].distance + m_Nodes[i].distance;

			m_Nodes[i - 1].velocity = history;
			history = vel;
		}

		m_Nodes[nodeCount - 1].velocity = GetEndVelocity(nodeCount - 1);
		m_Nodes[nodeCount - 2].velocity = history;
	}

	public Vector3 GetPosition(float time)
	{
		// Parameters outside 0 to 1 are clamped to the end nodes.
		if (time >= 1)
		{
			return m_Nodes[m_Nodes.Length - 1].position;
		}
		else if (time <= 0)
		{
			return m_Nodes[0].position;
		}

		float fCurTime;
		// The parameter is proportional to summed chord lengths, not to the curve's true length.
		// Example: with chords 2 and 4, time 0.5 gives 3; segment 0 ends at 2, so segment 1 is
		// used with local time (3 − 2) / 4 = 0.25.
		float fTestTime = time * maxDistance;

		float fSum = 0f;
		int i = 0;
		while (true)
		{
			fCurTime = fSum + m_Nodes[i].distance;

			if (fCurTime < fTestTime && m_Nodes.Length > i)
			{
				fSum += m_Nodes[i].distance;
				i++;
			}
			else
			{
				break;
			}
		}
		// Keeps the index on a node that owns a segment matrix.
		if (i >= m_Nodes.Length - 1)
		{
			i = m_Nodes.Length - 2;
		}

		float func_time = fTestTime - fSum;
		func_time /= m_Nodes[i].distance;

		return GetPositionOnCubic(m_Nodes[i], func_time);
	}

	Vector3 GetStartVelocity(int index)
	{
		Vector3 vel = 3 * (m_Nodes[index + 1].position - m_Nodes[index].position) / m_Nodes[index].distance;
		return (vel - m_Nodes[index + 1].velocity) * 0.5f;
	}

	Vector3 GetEndVelocity(int index)
	{
		Vector3 vel = 3 * (m_Nodes[index].position - m_Nodes[index - 1].position) / m_Nodes[index-1].distance;
		return (vel - m_Nodes[index - 1].velocity) * 0.5f;
	}

	void OnDrawGizmos()
	{
		// Re-initialised on every redraw, so moved children appear immediately in the editor.
		Init();
		Gizmos.color = m_drawColor;
		if (_DrawPath)
		{
			Vector3 curVec;
			Vector3 nextVec;
			float time = 0;
			if (nodeCount > 1)
			{
				curVec = GetPosition(time);
				// After a tiny first step the path is drawn in steps of 0.01, and the last line
				// closes the gap to the end node.
				time += 0.0001f;
				while (time < 1f)
				{
					nextVec = GetPosition(time);
					Gizmos.DrawLine(curVec, nextVec);
					time += 0.01f;
					curVec = nextVec;
				}
				nextVec = GetPosition(1f);
				Gizmos.DrawLine(curVec, nextVec);
			}
		}

		if (_DrawNodes && nodeCount > 1)
		{
			Transform child = transform.GetChild(0);

			for (int i = 0; i < transform.childCount; i++)
			{
				child = transform.GetChild(i) as Transform;
				Gizmos.DrawSphere(child.position, 0.25f);
			}
		}
	}
	public Mesh Generate(float fWidth, float fLenght, int nDotsAfter, Rect rLineUV, Rect rDotUV)
	{
		Init();

		if (m_Nodes.Length < 2)
		{
			return null;
		}

		// The segment count is the integer part of total length over step: 3 / 0.5 gives 6
		// segments and 24 vertices.
		int gridSegment = (int)(maxDistance / fLenght);
		int vertexCount = gridSegment * 4;
		int triangleCount = vertexCount * 6;

		Vector3[] vertices = new Vector3[vertexCount];
		Vector2[] uvs = new Vector2[vertexCount];
		Vector2[] uv1s = new Vector2[vertexCount];
		int[] triangles = new int[triangleCount];

		Vector3[] _points = new Vector3[2]
		{
			new Vector3(-fWidth / 2, 0, 0),
			new Vector3(fWidth / 2, 0, 0)
		};

			Vector3 _prePos, _newPos, _dir, _point;
			Quaternion _rotation;
			float _time = 0;
			float _step = 1f / gridSegment;
			int _index = 0;
			int _idxOut = 0;

			// First Step
			_prePos = GetPosition(0) - transform.position;
			_time += _step;
			for (int s = 0; s < gridSegment; s++)
			{
				// Guards against accumulated float error so that the last segment ends on the
				// final node.
				if (_time > 1f)
				{
					_time = 1.0f;
				}

				// Subtracting this object's world position turns spline points into offsets from
				// the object; its rotation and scale are not applied.
				_newPos = GetPosition(_time) - transform.position;
				_dir = _newPos;
				_dir = _dir - _prePos;
				// The sign of the cross product's y picks the turn direction, so the rotation
				// about world up swings Vector3.forward towards the segment heading and the
				// x-spaced _points lie across the path.
				if (Vector3.Cross(_dir, Vector3.forward).y > 0)
				{
					_rotation = Quaternion.AngleAxis(-Vector3.Angle(_dir, Vector3.forward), Vector3.up);
				}
				else
				{
					_rotation = Quaternion.AngleAxis(Vector3.Angle(_dir, Vector3.forward), Vector3.up);
				}

				// Segments share no vertices: each one copies the previous end pair as its start
				// pair. _index-4 and -3 are the left and right start vertices, and -2 and -1 the
				// left and right end vertices.
				if (s == 0)
				{
					vertices[0] = _rotation * _points[0] + _prePos;
					vertices[1] = _rotation * _points[1] + _prePos;
				}
				else
				{
					vertices[_index] = vertices[_index - 2];
					vertices[_index + 1] = vertices[_index - 1];
				}

				_index += 2;

				for (int i = 0; i < _points.Length; i++)
				{
					_point = _rotation * _points[i] + _newPos;
					vertices[_index] = _point;
					_index++;
				}

				switch(_TextureMapping)
				{
					case IDT_Enums.ERNSMapping.CONTINUOUS:
						// Stretches the texture once over the whole ribbon: v runs from s/N to
						// (s+1)/N, and u spans the width.
						float t0 = (1f / gridSegment) * s;
						float t1 = (1f / gridSegment) * (s + 1);
						uvs[_index - 4] = new Vector2(0, t0);
						uvs[_index - 3] = new Vector2(1, t0);
						uvs[_index - 2] = new Vector2(0, t1);
						uvs[_index - 1] = new Vector2(1, t1);
						break;

					case IDT_Enums.ERNSMapping.SECTIONS:

						// define texture mapping sections
						Vector2[] section1 = new Vector2[4];
						section1[0].x = rLineUV.xMin;
						section1[0].y = rLineUV.yMin;
						section1[1].x = rLineUV.xMax;
						section1[1].y = rLineUV.yMin;
						section1[2].x = rLineUV.xMin;
						section1[2].y = rLineUV.yMax;
						section1[3].x = rLineUV.xMax;
						section1[3].y = rLineUV.yMax;

						Vector2[] section2 = new Vector2[4];
						section2[0].x = rDotUV.xMin;
						section2[0].y = rDotUV.yMin;
						section2[1].x = rDotUV.xMax;
						section2[1].y = rDotUV.yMin;
						section2[2].x = rDotUV.xMin;
						section2[2].y = rDotUV.yMax;
						section2[3].x = rDotUV.xMax;
						section2[3].y = rDotUV.yMax;

						// select path section mapping source
						Vector2[] checkSection = nDotsAfter != 0 ? (s % nDotsAfter == 0 ? section2 : section1) : section1;

						// Every nDotsAfter-th segment, from segment 0 on, uses the dot rect, so 3
						// puts dots on segments 0, 3 and 6; zero gives only line UVs.
						for(int i = 0; i < 4; i++)
						{
							uvs[_index - 4 + i] = checkSection[i];
						}

						break;
				}
				// The second UV set always gets continuous progress, whatever _TextureMapping is
				// set to.
				float prog1 = (1f / gridSegment) * s;
				float prog2 = (1f / gridSegment) * (s + 1);
				uv1s[_index - 4] = new Vector2(0, prog1);
				uv1s[_index - 3] = new Vector2(1, prog1);
				uv1s[_index - 2] = new Vector2(0, prog2);
				uv1s[_index - 1] = new Vector2(1, prog2);
			
			// Tri 1 - Anti CLock Wise
			triangles[_idxOut++] = _index - 4;
			triangles[_idxOut++] = _index - 1;
			triangles[_idxOut++] = _index - 3;

			//Tri2
			triangles[_idxOut++] = _index - 2;
			triangles[_idxOut++] = _index - 1;
			triangles[_idxOut++] = _index - 4;

			_prePos = _newPos;
			_time += _step;
		}

		if (!m_Mesh)
		{
			m_Mesh = new Mesh();
		}

		// Cleared first so that arrays of a different length from an earlier Generate can be
		// assigned.
		m_Mesh.Clear();
		
		m_Mesh.vertices = vertices;
		m_Mesh.uv = uvs;
		m_Mesh.uv2 = uv1s;
		m_Mesh.subMeshCount = 1;
		m_Mesh.SetTriangles(triangles, 0);
		m_Mesh.RecalculateNormals();

		m_Mesh.Optimize();

		m_Mesh.name = "RNS Mesh";

		return m_Mesh;
	}

	[ContextMenu("Generate Mesh")]
	public void GenerateMesh()
	{
		MeshFilter mFilter = GetComponent<MeshFilter>();
		if (mFilter)
		{
			// _Section2Interval is the dot interval, and _Section2UV the dot rect.
			mFilter.mesh = Generate(_MeshWidth, _MeshStep, _Section2Interval, _Section1UV, _Section2UV);
		}
		else
		{
			Debug.LogWarning("Add MeshFilter component");
		}
	}

	void OnDestroy()
	{
		Destroy(m_Mesh);
	}
}
