// Stand-in for UnityEngine's Texture2D: a real pixel array in memory (get/set pixels, PNG encode/decode); nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		[SerializeField] private TextureFormat m_Format = TextureFormat.RGBA32;
		[SerializeField] private bool m_MipChain = true;
		[SerializeField] private bool m_Linear;
		[SerializeField] private Color[] m_Pixels = new Color[0];

		static Texture2D sWhite, sBlack;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			if (width < 0 || height < 0) throw new ArgumentException("Texture size cannot be negative.");
			m_Format = textureFormat;
			m_MipChain = mipChain;
			m_Linear = linear;
			Allocate(width, height);
		}

		/// <summary>For the asset loader: an empty texture.</summary>
		internal Texture2D() : this(0, 0) { }

		/// <summary>For Instantiate: a copy with its own pixels.</summary>
		internal Texture2D(Texture2D source) : this(source.width, source.height, source.m_Format, source.m_MipChain, source.m_Linear)
		{
			m_Pixels = (Color[])source.m_Pixels.Clone();
			filterMode = source.filterMode;
			wrapMode = source.wrapMode;
			anisoLevel = source.anisoLevel;
		}

		public static Texture2D whiteTexture
		{
			get
			{
				if (sWhite == null) sWhite = Filled(Color.white, "UnityWhite");
				return sWhite;
			}
		}

		public static Texture2D blackTexture
		{
			get
			{
				if (sBlack == null) sBlack = Filled(Color.black, "UnityBlack");
				return sBlack;
			}
		}

		static Texture2D Filled(Color color, string textureName)
		{
			Texture2D texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
			texture.name = textureName;
			Color[] pixels = texture.GetPixels();
			for (int i = 0; i < pixels.Length; i++) pixels[i] = color;
			texture.SetPixels(pixels);
			texture.Apply();
			return texture;
		}

		void Allocate(int w, int h)
		{
			SetSize(w, h);
			m_Pixels = Blank(w * h);
		}

		Color[] Blank(int count)
		{
			Color[] pixels = new Color[count];
			if (!HasAlpha(m_Format))
			{
				for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color(0f, 0f, 0f, 1f);
			}
			return pixels;
		}

		/// <summary>A texture read from an asset file names its size but holds no pixels: it starts blank.</summary>
		Color[] Pixels
		{
			get
			{
				int count = Math.Max(0, width) * Math.Max(0, height);
				if (m_Pixels == null || m_Pixels.Length != count) m_Pixels = Blank(count);
				return m_Pixels;
			}
		}

		public override int width
		{
			get { return base.width; }
			set { throw new Exception("Can't set the width of a Texture2D; use Reinitialize."); }
		}

		public override int height
		{
			get { return base.height; }
			set { throw new Exception("Can't set the height of a Texture2D; use Reinitialize."); }
		}

		public TextureFormat format { get { return m_Format; } }

		static bool HasAlpha(TextureFormat format)
		{
			switch (format)
			{
				case TextureFormat.RGB24:
				case TextureFormat.RGB565:
				case TextureFormat.R8:
				case TextureFormat.R16:
				case TextureFormat.RG16:
				case TextureFormat.RHalf:
				case TextureFormat.RGHalf:
				case TextureFormat.RFloat:
				case TextureFormat.RGFloat:
					return false;
				default:
					return true;
			}
		}

		static bool IsFloat(TextureFormat format)
		{
			switch (format)
			{
				case TextureFormat.RHalf:
				case TextureFormat.RGHalf:
				case TextureFormat.RGBAHalf:
				case TextureFormat.RFloat:
				case TextureFormat.RGFloat:
				case TextureFormat.RGBAFloat:
					return true;
				default:
					return false;
			}
		}

		/// <summary>What the format keeps of a colour: 8-bit channels are quantized, missing alpha reads as 1.</summary>
		Color Store(Color c)
		{
			// Every non-float format is rounded to 8 bits per channel here, including R16, which
			// Unity keeps at 16 bits, and RGB565, which Unity keeps at 5 or 6 bits. The half
			// formats keep full float precision, where Unity rounds them to half floats.
			if (!IsFloat(m_Format))
			{
				c = (Color)(Color32)c;
			}
			if (m_Format == TextureFormat.Alpha8)
			{
				c = new Color(1f, 1f, 1f, c.a);
			}
			else if (!HasAlpha(m_Format))
			{
				c.a = 1f;
			}
			return c;
		}

		int Wrap(int v, int size)
		{
			if (size <= 0) return 0;
			switch (wrapMode)
			{
				case TextureWrapMode.Repeat:
					v %= size;
					return v < 0 ? v + size : v;
				case TextureWrapMode.Mirror:
				{
					int period = size * 2;
					v %= period;
					if (v < 0) v += period;
					return v < size ? v : period - 1 - v;
				}
				case TextureWrapMode.MirrorOnce:
					v = Math.Abs(v);
					return v >= size ? size - 1 : v;
				default:
					return v < 0 ? 0 : (v >= size ? size - 1 : v);
			}
		}

		/// <summary>The pixel at (x, y), row 0 being the bottom; out-of-range coordinates follow wrapMode.</summary>
		public Color GetPixel(int x, int y)
		{
			if (width == 0 || height == 0) return Color.clear;
			return Pixels[Wrap(y, height) * width + Wrap(x, width)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			Pixels[y * width + x] = Store(color);
		}

		/// <summary>Every pixel, row by row from the bottom.</summary>
		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
		/// <summary>
		/// The mip level is ignored and the full-size base pixels come back, unlike Unity, which
		/// returns the smaller array of that mip level.
		/// </summary>
		public Color[] GetPixels(int miplevel) { return GetPixels(); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
			{
				throw new ArgumentException("Texture2D.GetPixels: the block is outside the texture.");
			}
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
			{
				Array.Copy(Pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
			}
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null) throw new ArgumentNullException("colors");
			if (colors.Length < Pixels.Length)
			{
				throw new ArgumentException("Texture2D.SetPixels: the array is smaller than the texture.");
			}
			Color[] pixels = Pixels;
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Store(colors[i]);
		}

		/// <summary>
		/// The mip level is ignored and the base pixels are written, unlike Unity, which writes the
		/// named mip level.
		/// </summary>
		public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (colors == null) throw new ArgumentNullException("colors");
			if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height || colors.Length < blockWidth * blockHeight)
			{
				throw new ArgumentException("Texture2D.SetPixels: the block is outside the texture or the array is too small.");
			}
			for (int row = 0; row < blockHeight; row++)
			{
				for (int col = 0; col < blockWidth; col++)
				{
					Pixels[(y + row) * width + x + col] = Store(colors[row * blockWidth + col]);
				}
			}
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null) throw new ArgumentNullException("colors");
			if (colors.Length < Pixels.Length)
			{
				throw new ArgumentException("Texture2D.SetPixels32: the array is smaller than the texture.");
			}
			Color[] pixels = Pixels;
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Store(colors[i]);
		}

		/// <summary>Would upload the pixels to the GPU; here the pixels are already where they are read from.</summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		/// <summary>
		/// makeNoLongerReadable is ignored, so the pixels stay readable. In Unity the texture stops
		/// being readable, and GetPixels then throws.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Reinitialize(int width, int height)
		{
			Allocate(width, height);
			return true;
		}

		public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			m_Format = format;
			m_MipChain = hasMipMap;
			Allocate(width, height);
			return true;
		}

		public bool Resize(int width, int height) { return Reinitialize(width, height); }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { return Reinitialize(width, height, format, hasMipMap); }

		/// <summary>
		/// Copies from the active render target. Nothing is ever drawn, so the pixels read are
		/// the blank (transparent black) target.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			int w = (int)source.width, h = (int)source.height;
			for (int row = 0; row < h; row++)
			{
				for (int col = 0; col < w; col++)
				{
					SetPixel(destX + col, destY + row, Color.clear);
				}
			}
		}

		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

		public byte[] EncodeToPNG() { return ImageConversion.EncodeToPNG(this); }

		public bool LoadImage(byte[] data) { return ImageConversion.LoadImage(this, data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable) { return ImageConversion.LoadImage(this, data, markNonReadable); }

		/// <summary>Replaces size and pixels at once (PNG decoding).</summary>
		internal void Replace(int w, int h, Color[] pixels, TextureFormat format)
		{
			m_Format = format;
			SetSize(w, h);
			Color[] stored = new Color[w * h];
			for (int i = 0; i < stored.Length; i++) stored[i] = Store(pixels[i]);
			m_Pixels = stored;
		}

		internal Color[] RawPixels { get { return Pixels; } }
	}
}
