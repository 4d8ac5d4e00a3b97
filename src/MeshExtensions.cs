using UnityEngine;

namespace Landetor
{
	public static class MeshExtensions
	{
		/// <summary>
		/// A random point on the mesh's triangles, in the mesh's own space. A triangle is picked with
		/// a chance in proportion to its area, then a point evenly spread over it, so every part of
		/// the surface is equally likely. Draws from the current Rand stream. A mesh without
		/// triangles gives its first vertex, or the origin when it has none.
		/// </summary>
		public static Vector3 GetRandomPoint(this Mesh mesh)
		{
			Vector3[] vertices = mesh.vertices;
			int[] triangles = mesh.triangles;
			if (vertices == null || vertices.Length == 0)
			{
				return Vector3.zero;
			}
			if (triangles == null || triangles.Length < 3)
			{
				return vertices[0];
			}

			int triangleCount = triangles.Length / 3;
			float[] cumulativeArea = new float[triangleCount];
			float totalArea = 0f;
			for (int i = 0; i < triangleCount; ++i)
			{
				Vector3 a = vertices[triangles[i * 3]];
				Vector3 b = vertices[triangles[i * 3 + 1]];
				Vector3 c = vertices[triangles[i * 3 + 2]];
				totalArea += Vector3.Cross(b - a, c - a).magnitude * 0.5f;
				cumulativeArea[i] = totalArea;
			}

			int chosen = 0;
			if (totalArea > 0f)
			{
				float pick = Rand.Range(0f, totalArea);
				while (chosen < triangleCount - 1 && cumulativeArea[chosen] < pick)
				{
					++chosen;
				}
			}
			else
			{
				chosen = Rand.Range(0, triangleCount);
			}

			Vector3 p0 = vertices[triangles[chosen * 3]];
			Vector3 p1 = vertices[triangles[chosen * 3 + 1]];
			Vector3 p2 = vertices[triangles[chosen * 3 + 2]];

			// Folding the unit square onto the triangle keeps the points evenly spread.
			float u = Rand.Value;
			float v = Rand.Value;
			if (u + v > 1f)
			{
				u = 1f - u;
				v = 1f - v;
			}
			return p0 + (p1 - p0) * u + (p2 - p0) * v;
		}
	}
}
