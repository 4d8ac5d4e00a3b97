/*
 * Mirrors a SpriteRenderer's sprite as a flat mesh in a MeshFilter, rebuilding only when the
 * sprite changes. Built meshes are cached per sprite in a static dictionary shared by all
 * instances.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	public class SpriteMeshGenerator : MonoBehaviour
	{
		private static Dictionary<Sprite, Mesh> sMeshLookup = new Dictionary<Sprite, Mesh>();

		void LateUpdate()
		{
			if (mSprite != m_spriteRenderer.sprite)
			{
				mSprite = m_spriteRenderer.sprite;
				Mesh mesh = null;
				// A null sprite skips building and assigns a null mesh.
				if (mSprite != null && !sMeshLookup.TryGetValue(mSprite, out mesh))
				{
					Vector3[] vertices = new Vector3[mSprite.vertices.Length];
					int[] triangles = new int[mSprite.triangles.Length];

					for (int i = 0; i < mSprite.vertices.Length; i++)
					{
						// Sprite x and y map to x and z, which lays the mesh flat on the ground
						// plane.
						vertices[i] = new Vector3(mSprite.vertices[i].x, 0.0f, mSprite.vertices[i].y);
					}
					for (int i = 0; i < mSprite.triangles.Length; i++)
					{
						triangles[i] = mSprite.triangles[i];
					}

					mesh = new Mesh();
					mesh.name = string.Format("{0} Mesh", mSprite.name);
					mesh.vertices = vertices;
					mesh.triangles = triangles;
					mesh.uv = mSprite.uv;

					sMeshLookup.Add(mSprite, mesh);
				}

				m_meshFilter.sharedMesh = mesh;
			}
		}

		[SerializeField]
		private SpriteRenderer m_spriteRenderer;
		[SerializeField]
		private MeshFilter m_meshFilter;

		private Sprite mSprite;
	}
}
