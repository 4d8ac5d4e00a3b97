// Stand-in for UnityEngine's Texture: the base of textures (size, filter and wrap modes); nothing is sampled on a GPU.
namespace UnityEngine
{
	public class Texture : Object
	{
		[SerializeField] private int m_Width;
		[SerializeField] private int m_Height;
		[SerializeField] private FilterMode m_FilterMode = FilterMode.Bilinear;
		[SerializeField] private TextureWrapMode m_WrapMode = TextureWrapMode.Repeat;
		[SerializeField] private int m_AnisoLevel = 1;

		protected Texture() { name = ""; }

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }

		/// <summary>Size as the subclass keeps it, for subclasses whose size setters throw.</summary>
		internal void SetSize(int w, int h)
		{
			m_Width = w;
			m_Height = h;
		}

		public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
		public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
		public int anisoLevel { get { return m_AnisoLevel; } set { m_AnisoLevel = value; } }

	}
}
