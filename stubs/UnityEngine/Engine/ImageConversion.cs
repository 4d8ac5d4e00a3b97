// Stand-in for UnityEngine's ImageConversion: real PNG encoding and decoding of Texture2D pixels (8-bit, non-interlaced).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public static class ImageConversion
	{
		static readonly byte[] kSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static uint[] sCrcTable;

		/// <summary>The texture as PNG bytes: RGBA, or RGB for formats without alpha; the top row first, as PNG stores it.</summary>
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			if ((object)tex == null) throw new ArgumentNullException("tex");
			int w = tex.width, h = tex.height;
			Color[] pixels = tex.RawPixels;
			bool alpha = HasAlpha(tex.format);
			return Encode(w, h, pixels, alpha);
		}

		internal static byte[] Encode(int w, int h, Color[] pixels, bool alpha)
		{
			int channels = alpha ? 4 : 3;
			int stride = w * channels + 1;
			byte[] raw = new byte[stride * h];
			for (int row = 0; row < h; row++)
			{
				// PNG rows run top to bottom; texture rows run bottom to top.
				int srcRow = h - 1 - row;
				int o = row * stride;
				raw[o++] = 0;
				for (int x = 0; x < w; x++)
				{
					Color32 c = pixels[srcRow * w + x];
					raw[o++] = c.r;
					raw[o++] = c.g;
					raw[o++] = c.b;
					if (alpha) raw[o++] = c.a;
				}
			}

			using (MemoryStream output = new MemoryStream())
			{
				output.Write(kSignature, 0, kSignature.Length);
				byte[] ihdr = new byte[13];
				WriteBE(ihdr, 0, (uint)w);
				WriteBE(ihdr, 4, (uint)h);
				// This always writes 8-bit RGB or RGBA, even for R8 or R16 sources, while Unity
				// writes grayscale or 16-bit PNG data for such formats.
				ihdr[8] = 8;
				ihdr[9] = (byte)(alpha ? 6 : 2);
				ihdr[10] = 0;
				ihdr[11] = 0;
				ihdr[12] = 0;
				WriteChunk(output, "IHDR", ihdr);
				byte[] compressed;
				using (MemoryStream z = new MemoryStream())
				{
					using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
					{
						zs.Write(raw, 0, raw.Length);
					}
					compressed = z.ToArray();
				}
				WriteChunk(output, "IDAT", compressed);
				WriteChunk(output, "IEND", new byte[0]);
				return output.ToArray();
			}
		}

		public static bool LoadImage(this Texture2D tex, byte[] data) { return LoadImage(tex, data, false); }

		/// <summary>Decodes PNG data into the texture, resizing it; false (texture unchanged) for data it cannot read.</summary>
		public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
		{
			if ((object)tex == null) throw new ArgumentNullException("tex");
			if (data == null) return false;
			int w, h;
			Color[] pixels;
			bool alpha;
			// Only PNG data is read here; Unity's LoadImage also takes JPG, which returns false in
			// this stub.
			if (!Decode(data, out w, out h, out pixels, out alpha))
			{
				return false;
			}
			// markNonReadable is ignored and the pixels stay readable, while Unity drops the CPU
			// copy of a texture loaded with it set to true.
			tex.Replace(w, h, pixels, alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24);
			return true;
		}

		static bool HasAlpha(TextureFormat format)
		{
			return format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.R8 && format != TextureFormat.R16 && format != TextureFormat.RG16;
		}

		internal static bool Decode(byte[] data, out int width, out int height, out Color[] pixels, out bool hasAlpha)
		{
			width = 0;
			height = 0;
			pixels = null;
			hasAlpha = false;
			if (data.Length < 8) return false;
			for (int i = 0; i < 8; i++) if (data[i] != kSignature[i]) return false;

			int pos = 8;
			int bitDepth = 0, colorType = 0, interlace = 0;
			byte[] palette = null;
			byte[] paletteAlpha = null;
			MemoryStream idat = new MemoryStream();
			bool sawHeader = false;
			while (pos + 8 <= data.Length)
			{
				int length = (int)ReadBE(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				int body = pos + 8;
				if (length < 0 || body + length + 4 > data.Length) return false;
				if (type == "IHDR")
				{
					width = (int)ReadBE(data, body);
					height = (int)ReadBE(data, body + 4);
					bitDepth = data[body + 8];
					colorType = data[body + 9];
					interlace = data[body + 12];
					sawHeader = true;
				}
				else if (type == "PLTE")
				{
					palette = new byte[length];
					Array.Copy(data, body, palette, 0, length);
				}
				else if (type == "tRNS")
				{
					paletteAlpha = new byte[length];
					Array.Copy(data, body, paletteAlpha, 0, length);
				}
				else if (type == "IDAT")
				{
					idat.Write(data, body, length);
				}
				else if (type == "IEND")
				{
					break;
				}
				pos = body + length + 4;
			}
			if (!sawHeader || width <= 0 || height <= 0 || bitDepth != 8 || interlace != 0) return false;

			int channels;
			switch (colorType)
			{
				case 0: channels = 1; break;
				case 2: channels = 3; break;
				case 3: channels = 1; if (palette == null) return false; break;
				case 4: channels = 2; break;
				case 6: channels = 4; break;
				default: return false;
			}

			byte[] raw;
			try
			{
				idat.Position = 0;
				using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress))
				using (MemoryStream inflated = new MemoryStream())
				{
					zs.CopyTo(inflated);
					raw = inflated.ToArray();
				}
			}
			catch (InvalidDataException)
			{
				return false;
			}

			int rowBytes = width * channels;
			if (raw.Length < (rowBytes + 1) * height) return false;
			byte[] current = new byte[rowBytes];
			byte[] previous = new byte[rowBytes];
			pixels = new Color[width * height];
			hasAlpha = colorType == 4 || colorType == 6 || (colorType == 3 && paletteAlpha != null);
			for (int row = 0; row < height; row++)
			{
				int o = row * (rowBytes + 1);
				int filter = raw[o];
				Array.Copy(raw, o + 1, current, 0, rowBytes);
				if (!Unfilter(filter, current, previous, channels)) return false;
				int dstRow = height - 1 - row;
				for (int x = 0; x < width; x++)
				{
					byte r, g, b, a = 255;
					int p = x * channels;
					switch (colorType)
					{
						case 0: r = g = b = current[p]; break;
						case 2: r = current[p]; g = current[p + 1]; b = current[p + 2]; break;
						case 3:
						{
							int index = current[p];
							if (index * 3 + 2 >= palette.Length) return false;
							r = palette[index * 3]; g = palette[index * 3 + 1]; b = palette[index * 3 + 2];
							if (paletteAlpha != null && index < paletteAlpha.Length) a = paletteAlpha[index];
							break;
						}
						case 4: r = g = b = current[p]; a = current[p + 1]; break;
						default: r = current[p]; g = current[p + 1]; b = current[p + 2]; a = current[p + 3]; break;
					}
					pixels[dstRow * width + x] = new Color32(r, g, b, a);
				}
				byte[] swap = previous;
				previous = current;
				current = swap;
			}
			return true;
		}

		static bool Unfilter(int filter, byte[] row, byte[] prior, int bpp)
		{
			switch (filter)
			{
				case 0:
					return true;
				case 1:
					for (int i = bpp; i < row.Length; i++) row[i] = (byte)(row[i] + row[i - bpp]);
					return true;
				case 2:
					for (int i = 0; i < row.Length; i++) row[i] = (byte)(row[i] + prior[i]);
					return true;
				case 3:
					for (int i = 0; i < row.Length; i++)
					{
						int left = i >= bpp ? row[i - bpp] : 0;
						row[i] = (byte)(row[i] + ((left + prior[i]) >> 1));
					}
					return true;
				case 4:
					for (int i = 0; i < row.Length; i++)
					{
						int a = i >= bpp ? row[i - bpp] : 0;
						int b = prior[i];
						int c = i >= bpp ? prior[i - bpp] : 0;
						int p = a + b - c;
						int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
						int pred = (pa <= pb && pa <= pc) ? a : (pb <= pc ? b : c);
						row[i] = (byte)(row[i] + pred);
					}
					return true;
				default:
					return false;
			}
		}

		static void WriteChunk(Stream output, string type, byte[] body)
		{
			byte[] header = new byte[8];
			WriteBE(header, 0, (uint)body.Length);
			for (int i = 0; i < 4; i++) header[4 + i] = (byte)type[i];
			output.Write(header, 0, 8);
			output.Write(body, 0, body.Length);
			uint crc = Crc(header, 4, 4, 0xFFFFFFFFu);
			crc = Crc(body, 0, body.Length, crc) ^ 0xFFFFFFFFu;
			byte[] crcBytes = new byte[4];
			WriteBE(crcBytes, 0, crc);
			output.Write(crcBytes, 0, 4);
		}

		static uint Crc(byte[] buffer, int offset, int count, uint crc)
		{
			if (sCrcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				sCrcTable = table;
			}
			for (int i = 0; i < count; i++) crc = sCrcTable[(crc ^ buffer[offset + i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}

		static void WriteBE(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		static uint ReadBE(byte[] buffer, int offset)
		{
			return ((uint)buffer[offset] << 24) | ((uint)buffer[offset + 1] << 16) | ((uint)buffer[offset + 2] << 8) | buffer[offset + 3];
		}
	}
}
