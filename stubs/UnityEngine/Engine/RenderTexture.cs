// Stand-in for UnityEngine's RenderTexture: a render target's size and settings; nothing is rendered into it.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		[SerializeField] private int m_Depth;
		[SerializeField] private RenderTextureFormat m_Format = RenderTextureFormat.ARGB32;
		[SerializeField] private RenderTextureReadWrite m_ReadWrite;
		[SerializeField] private bool m_AutoGenerateMips = true;
		[SerializeField] private bool m_UseMipMap;
		[SerializeField] private int m_AntiAliasing = 1;
		bool mCreated;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			SetSize(width, height);
			m_Depth = depth;
			m_Format = format == RenderTextureFormat.Default ? RenderTextureFormat.ARGB32 : format;
			m_ReadWrite = readWrite;
		}

		/// <summary>For the asset loader and Instantiate.</summary>
		internal RenderTexture() : this(256, 256, 24) { }

		/// <summary>The render target that ReadPixels reads from; null is the screen.</summary>
		public static RenderTexture active { get; set; }

		public int depth { get { return m_Depth; } set { m_Depth = value; } }
		public RenderTextureFormat format { get { return m_Format; } set { m_Format = value; } }
		public bool sRGB { get { return m_ReadWrite == RenderTextureReadWrite.sRGB; } }
		public bool autoGenerateMips { get { return m_AutoGenerateMips; } set { m_AutoGenerateMips = value; } }

		/// <summary>
		/// Create only sets a flag and returns true here, while Unity's Create allocates the
		/// texture on the graphics device.
		/// </summary>
		public bool Create() { mCreated = true; return true; }
		public void Release() { mCreated = false; }

		/// <summary>
		/// Each call builds a new texture here, while Unity's GetTemporary may hand back one from
		/// its pool of earlier released temporaries.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
	}
}
