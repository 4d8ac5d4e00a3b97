// Stand-in for UnityEngine's Sprite: a rectangle of a texture with a pivot, and its quad mesh; nothing is drawn.
using System;

namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		[SerializeField] private Texture2D m_Texture;
		[SerializeField] private Rect m_Rect;
		[SerializeField] private Vector2 m_Pivot;
		[SerializeField] private float m_PixelsToUnits = 100f;
		[SerializeField] private Vector4 m_Border;

		/// <summary>For the asset loader and Instantiate: an empty sprite.</summary>
		internal Sprite() { name = ""; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		/// <summary>pivot is relative to rect: (0,0) bottom left, (1,1) top right.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			if ((object)texture == null) return null;
			if (rect.xMin < 0f || rect.yMin < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
			{
				throw new ArgumentException("Could not create sprite: the rect is outside the texture.");
			}
			Sprite sprite = new Sprite();
			sprite.m_Texture = texture;
			sprite.m_Rect = rect;
			sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.m_PixelsToUnits = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
			return sprite;
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		/// <summary>The pivot in pixels from the rect's bottom left corner.</summary>
		public Vector2 pivot { get { return m_Pivot; } }
		public float pixelsPerUnit { get { return m_PixelsToUnits; } }
		public Vector4 border { get { return m_Border; } }

		/// <summary>The sprite's extent in local units, the pivot at the origin.</summary>
		public Bounds bounds
		{
			get
			{
				Vector2 size = m_Rect.size / m_PixelsToUnits;
				Vector2 center = (m_Rect.size * 0.5f - m_Pivot) / m_PixelsToUnits;
				return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
			}
		}

		/// <summary>The quad's corners in local units: bottom left, top left, top right, bottom right.</summary>
		public Vector2[] vertices
		{
			get
			{
				float x0 = -m_Pivot.x / m_PixelsToUnits, y0 = -m_Pivot.y / m_PixelsToUnits;
				float x1 = (m_Rect.width - m_Pivot.x) / m_PixelsToUnits, y1 = (m_Rect.height - m_Pivot.y) / m_PixelsToUnits;
				return new[] { new Vector2(x0, y0), new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x1, y0) };
			}
		}

		/// <summary>Two clockwise triangles over the four vertices.</summary>
		public ushort[] triangles { get { return new ushort[] { 0, 1, 2, 2, 3, 0 }; } }

		/// <summary>The texture coordinates of the four vertices.</summary>
		public Vector2[] uv
		{
			get
			{
				float tw = m_Texture != null && m_Texture.width > 0 ? m_Texture.width : 1f;
				float th = m_Texture != null && m_Texture.height > 0 ? m_Texture.height : 1f;
				float u0 = m_Rect.xMin / tw, v0 = m_Rect.yMin / th, u1 = m_Rect.xMax / tw, v1 = m_Rect.yMax / th;
				return new[] { new Vector2(u0, v0), new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0) };
			}
		}
	}
}
