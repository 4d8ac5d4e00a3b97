// Stand-in for UnityEngine's Mesh: vertex and index arrays with bounds and normals worked out; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		[SerializeField] private Vector3[] m_Vertices = new Vector3[0];
		[SerializeField] private Vector3[] m_Normals = new Vector3[0];
		[SerializeField] private Vector2[] m_UV = new Vector2[0];
		[SerializeField] private Color[] m_Colors = new Color[0];
		[SerializeField] private List<SubMesh> m_SubMeshes = new List<SubMesh> { new SubMesh() };
		[SerializeField] private Bounds m_Bounds;

		/// <summary>One submesh: its indices and how they join.</summary>
		[Serializable]
		private class SubMesh
		{
			public int[] indices = new int[0];
			public MeshTopology topology = MeshTopology.Triangles;
		}

		public Mesh() { name = ""; }

		/// <summary>For Instantiate and MeshFilter.mesh: a copy with its own arrays.</summary>
		internal Mesh(Mesh source) : this()
		{
			m_Vertices = (Vector3[])source.m_Vertices.Clone();
			m_Normals = (Vector3[])source.m_Normals.Clone();
			m_UV = (Vector2[])source.m_UV.Clone();
			m_Colors = (Color[])source.m_Colors.Clone();
			m_SubMeshes = new List<SubMesh>();
			foreach (SubMesh sub in source.m_SubMeshes)
			{
				m_SubMeshes.Add(new SubMesh { indices = (int[])sub.indices.Clone(), topology = sub.topology });
			}
			m_Bounds = source.m_Bounds;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_UV.Clone(); }
			set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}

		/// <summary>The triangle indices of every triangle submesh, in order.</summary>
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (SubMesh sub in m_SubMeshes)
				{
					if (sub.topology == MeshTopology.Triangles) all.AddRange(sub.indices);
				}
				return all.ToArray();
			}
			set
			{
				SetTriangles(value, 0);
				subMeshCount = 1;
			}
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				if (value < 1) value = 1;
				while (m_SubMeshes.Count > value) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				while (m_SubMeshes.Count < value) m_SubMeshes.Add(new SubMesh());
			}
		}

		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

		public void Clear() { Clear(true); }

		/// <summary>
		/// keepVertexLayout is ignored: both overloads drop every array and reset to one empty
		/// triangle submesh, while Unity keeps the vertex attribute layout when it is true.
		/// </summary>
		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_UV = new Vector2[0];
			m_Colors = new Color[0];
			m_SubMeshes = new List<SubMesh> { new SubMesh() };
			m_Bounds = new Bounds();
		}

		public void SetVertices(List<Vector3> inVertices) { vertices = inVertices == null ? null : inVertices.ToArray(); }

		/// <summary>
		/// Unlike Unity's SetTriangles, which recalculates bounds by default, neither overload here
		/// touches bounds; only the vertices setter does.
		/// </summary>
		public void SetTriangles(int[] triangles, int submesh) { SetIndices(triangles, MeshTopology.Triangles, submesh); }
		public void SetTriangles(List<int> triangles, int submesh) { SetIndices(triangles == null ? null : triangles.ToArray(), MeshTopology.Triangles, submesh); }

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			if (submesh < 0) throw new ArgumentOutOfRangeException("submesh");
			int[] copy = indices == null ? new int[0] : (int[])indices.Clone();
			foreach (int index in copy)
			{
				if (index < 0 || index >= m_Vertices.Length)
				{
					Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + copy.Length + ", VertexCount: " + m_Vertices.Length);
					return;
				}
			}
			// A submesh index at or past subMeshCount grows the count here so the call succeeds;
			// Unity logs an error and sets nothing for such an index.
			if (submesh >= subMeshCount) subMeshCount = submesh + 1;
			m_SubMeshes[submesh].indices = copy;
			m_SubMeshes[submesh].topology = topology;
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds();
				return;
			}
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			for (int i = 1; i < m_Vertices.Length; i++)
			{
				min = Vector3.Min(min, m_Vertices[i]);
				max = Vector3.Max(max, m_Vertices[i]);
			}
			Bounds b = new Bounds();
			b.SetMinMax(min, max);
			m_Bounds = b;
		}

		/// <summary>Each vertex normal is the normalized sum of the face normals of its triangles.</summary>
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[m_Vertices.Length];
			foreach (SubMesh sub in m_SubMeshes)
			{
				if (sub.topology != MeshTopology.Triangles) continue;
				int[] tris = sub.indices;
				for (int i = 0; i + 2 < tris.Length; i += 3)
				{
					Vector3 a = m_Vertices[tris[i]], b = m_Vertices[tris[i + 1]], c = m_Vertices[tris[i + 2]];
					Vector3 n = Vector3.Cross(b - a, c - a);
					sums[tris[i]] += n;
					sums[tris[i + 1]] += n;
					sums[tris[i + 2]] += n;
				}
			}
			for (int i = 0; i < sums.Length; i++) sums[i] = sums[i].normalized;
			m_Normals = sums;
		}

	}
}
