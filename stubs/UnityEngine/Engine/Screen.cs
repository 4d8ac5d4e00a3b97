// Stand-in for UnityEngine's Screen and Resolution: a window size (1920x1080 unless set) and the display modes; nothing is shown.
using System.Globalization;

namespace UnityEngine
{
	public enum FullScreenMode
	{
		ExclusiveFullScreen = 0,
		FullScreenWindow = 1,
		MaximizedWindow = 2,
		Windowed = 3
	}

	public struct Resolution
	{
		int mWidth;
		int mHeight;
		int mRefreshRate;

		public int width { get { return mWidth; } set { mWidth = value; } }
		public int height { get { return mHeight; } set { mHeight = value; } }
		public int refreshRate { get { return mRefreshRate; } set { mRefreshRate = value; } }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} x {1} @ {2}Hz", mWidth, mHeight, mRefreshRate);
		}
	}

	public static class Screen
	{
		static int sWidth = 1920;
		static int sHeight = 1080;
		static FullScreenMode sMode = FullScreenMode.FullScreenWindow;

		/// <summary>The window's width in pixels; the example or a test may set it.</summary>
		public static int width { get { return sWidth; } set { sWidth = value; } }

		/// <summary>The window's height in pixels; the example or a test may set it.</summary>
		public static int height { get { return sHeight; } set { sHeight = value; } }

		public static bool fullScreen
		{
			get { return sMode != FullScreenMode.Windowed; }
			set { sMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
		}

		/// <summary>The display's modes, smallest first, each at 60 Hz.</summary>
		public static Resolution[] resolutions
		{
			get
			{
				int[,] sizes = { { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 }, { 2560, 1440 }, { 3840, 2160 } };
				Resolution[] list = new Resolution[sizes.GetLength(0)];
				for (int i = 0; i < list.Length; i++)
				{
					list[i] = new Resolution { width = sizes[i, 0], height = sizes[i, 1], refreshRate = 60 };
				}
				return list;
			}
		}

		public static Resolution currentResolution
		{
			get { return new Resolution { width = sWidth, height = sHeight, refreshRate = 60 }; }
		}

		/// <summary>Takes the new size and mode at once.</summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
		}

		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
		{
			sWidth = width;
			sHeight = height;
			sMode = fullscreenMode;
		}
	}
}
