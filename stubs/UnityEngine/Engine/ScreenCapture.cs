// Stand-in for UnityEngine's ScreenCapture: writes a blank (opaque black) PNG of the screen's size, since nothing is drawn.
using System.IO;

namespace UnityEngine
{
	public static class ScreenCapture
	{
		/// <summary>Writes the file at once; the screen holds nothing, so the image is all black.</summary>
		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }

		public static void CaptureScreenshot(string filename, int superSize)
		{
			if (superSize < 1) superSize = 1;
			int w = Mathf.Max(1, Screen.width * superSize), h = Mathf.Max(1, Screen.height * superSize);
			Color[] pixels = new Color[w * h];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.black;
			string path = filename;
			if (!Path.IsPathRooted(path))
			{
				path = Path.Combine(Directory.GetCurrentDirectory(), path);
			}
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
			File.WriteAllBytes(path, ImageConversion.Encode(w, h, pixels, false));
		}
	}
}
