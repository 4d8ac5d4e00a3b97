/*
 * Gives each peon its own palette texture and passes it to the IPaletteSink on the same object.
 * The texture is a base palette with eye, skin and tunic palettes from GameData laid over it,
 * chosen by one packed int. In play mode with m_randomColor set, Awake applies a random packed
 * value from GameData.
 */
using UnityEngine;

namespace Landetor
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(IPaletteSink))]
	public class PeonPaletteSource : MonoBehaviour
	{
        static Color kDefault = new Color(1, 1, 1, 1);

		[SerializeField]
		bool m_randomColor;
		[SerializeField]
		Texture2D m_basePalette;

		Texture2D mPalette;

		public int Color { get; private set; }

		void Awake()
        {
            mPalette = new Texture2D(100, 100, TextureFormat.RGB24, false)
            {
                name = "Dynamic Palette"
            };
            mPalette.filterMode = FilterMode.Point;
            mPalette.wrapMode = TextureWrapMode.Clamp;

            if (Application.isPlaying && m_randomColor)
            {
                var rand = GameData.Instance.GetRandomPeonColor();
                SetColor(rand);
            }
        }

        public void SetColor(int color)
        {
            Color = color;

            // Packed as eye in bits 16-23, skin in 8-15 and tunic in 0-7; e.g. 0x020103 picks eye
            // 2, skin 1, tunic 3. An index past the end of its list leaves that layer out.
            var eyeIndex = (color & 0xff0000) >> 16;
            var skinIndex = (color & 0x00ff00) >> 8;
            var tunicIndex = (color & 0x0000ff);

            var pixels = mPalette.GetPixels();

            CopyPixels(m_basePalette, pixels);

            if (eyeIndex < GameData.Instance.EyePalettes.Count)
            {
                var source = GameData.Instance.EyePalettes[eyeIndex];
                CopyPixels(source, pixels);
            }

            if (skinIndex < GameData.Instance.SkinPalettes.Count)
            {
                var source = GameData.Instance.SkinPalettes[skinIndex];
                CopyPixels(source, pixels);
            }

            if (tunicIndex < GameData.Instance.TunicPalettes.Count)
            {
                var source = GameData.Instance.TunicPalettes[tunicIndex];
                CopyPixels(source, pixels);
            }

            mPalette.SetPixels(pixels);
            mPalette.Apply();
            var sink = GetComponent<IPaletteSink>();
            if (sink != null)
            {
                sink.Palette = mPalette;
            }
        }

        /// <summary>
        /// Copies only source pixels that are not opaque white, so white pixels let earlier layers
        /// show through while other colors override them. The source must hold at least as many
        /// pixels as dest.
        /// </summary>
        void CopyPixels(Texture2D source, Color[] dest)
        {
            if (source != null)
            {
                Color[] pixels = source.GetPixels();
                for (int i = 0; i < dest.Length; ++i)
                {
                    if (pixels[i] != kDefault)
                        dest[i] = pixels[i];
                }
            }
        }
    }
}
