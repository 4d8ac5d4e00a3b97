/*
 * Builds a 100 by 100 lookup palette that stores each replacement color at a pixel whose
 * coordinates come from its source color. ResetPalette fills the pairs from two sprites.
 * UpdatePalette draws the pairs into the texture and gives it to the SpriteRenderer material with
 * palette swap turned on. SavePalette writes the texture to a PNG and then redraws it.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Landetor
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(IPaletteSink))]
	public class PeonPaletteMaker : MonoBehaviour
	{
        const string kPaletteSwapOn = "PALETTESWAP_ON";
        static int kPaletteTexID = Shader.PropertyToID("_PaletteTex");

        [SerializeField]
		string m_savePath = "Resources/Palettes/Palette.png";

        [SerializeField]
		Sprite m_source;
		[SerializeField]
		Sprite m_dest;

        [SerializeField]
		List<PalettePair> m_palettePairs = new List<PalettePair>();

        static Color kDefault = new Color(1, 1, 1, 1);

		Texture2D mPalette;

		public void UpdatePalette()
		{
			if (mPalette == null)
			{
                mPalette = new Texture2D(100, 100, TextureFormat.RGB24, false)
                {
                    name = "Dynamic Palette"
                };
				mPalette.filterMode = FilterMode.Point;
				mPalette.wrapMode = TextureWrapMode.Clamp;
			}

			// init
			var pixels = mPalette.GetPixels();
			for (int i = 0; i < pixels.Length; ++i)
				pixels[i] = Color.white;
			mPalette.SetPixels(pixels);

			foreach (var palettePair in m_palettePairs)
			{
				var coordinate = GetColorCoordinate(palettePair.source);
				mPalette.SetPixel(coordinate.x, coordinate.y, palettePair.dest);
			}
            
			mPalette.Apply();

			SpriteRenderer sprite = GetComponent<SpriteRenderer>();

			if (sprite != null)
			{
				sprite.material.EnableKeyword(kPaletteSwapOn);
                sprite.material.SetTexture(kPaletteTexID, mPalette);
            }
		}

		public void ResetPalette()
		{
            m_palettePairs.Clear();
            
			List<Color> colorSet = new List<Color>();

			Color[] sourcePixels = m_source.texture.GetPixels();
			Color[] destPixels = m_dest.texture.GetPixels();

			for (int i = 0; i < sourcePixels.Length; ++i)
			{
				Color a = sourcePixels[i];
				Color b = destPixels[i];

				// Pixels with alpha 0 are skipped, and only the first pixel of each color makes a
				// pair, using the dest pixel at the same index, so both textures need the same
				// pixel count.
				if (a.a > 0 && !colorSet.Contains(a))
				{
					colorSet.Add(a);
					m_palettePairs.Add(new PalettePair
					{
						source = a,
						dest = b,
					});
				}
			}
		}

		/// <summary>
		/// Expects mPalette to exist already, which UpdatePalette ensures. Pairs whose color is
		/// unchanged are saved as white, like unpaired pixels.
		/// </summary>
		public void SavePalette()
		{
			foreach (var palettePair in m_palettePairs)
			{
				var coordinate = GetColorCoordinate(palettePair.source);
				mPalette.SetPixel(coordinate.x, coordinate.y, palettePair.dest != palettePair.source ? palettePair.dest : Color.white);
			}

			mPalette.Apply();

			var bytes = mPalette.EncodeToPNG();

			File.WriteAllBytes(Path.Combine(Application.dataPath, m_savePath), bytes);

			UpdatePalette();
		}

		/// <summary>
		/// Red and blue, scaled to 0-100, are shifted up one byte and green fills the low byte of
		/// both; each sum is divided by 257, rounded up and reduced by one. White gives 25700/257 =
		/// 100, so (99, 99); (0.5, 0.2, 0.1) gives 12820/257 and 2580/257, so (49, 10).
		/// </summary>
		private Vector2Int GetColorCoordinate(Color color)
		{
			var r = (int)(color.r * 100) << 8;
			var g = (int)(color.g * 100);
			var b = (int)(color.b * 100) << 8;
			var x = (r | g) / 257f;
			var y = (b | g) / 257f;
			return new Vector2Int(Mathf.CeilToInt(x) - 1, Mathf.CeilToInt(y) - 1);
		}

		[System.Serializable]
		public class PalettePair
		{
			public Color source;
			public Color dest;
		}
	}
}
