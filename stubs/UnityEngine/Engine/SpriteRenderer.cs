// Stand-in for UnityEngine's SpriteRenderer: the sprite, tint and flips of a 2D drawable; it draws nothing.
namespace UnityEngine
{
	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_FlipX;
		[SerializeField] private bool m_FlipY;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }

		public override Bounds bounds
		{
			get
			{
				if (m_Sprite == null) return base.bounds;
				// The world box here scales the sprite's local size by lossyScale and ignores
				// rotation, unlike Unity, whose renderer bounds enclose the rotated sprite.
				Bounds local = m_Sprite.bounds;
				Vector3 center = transform.TransformPoint(local.center);
				Vector3 scale = transform.lossyScale;
				Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
				return new Bounds(center, size);
			}
		}

		internal override Material DefaultMaterial()
		{
			Material m = new Material(Shader.Find("Sprites/Default"));
			m.name = "Sprites-Default";
			return m;
		}
	}
}
