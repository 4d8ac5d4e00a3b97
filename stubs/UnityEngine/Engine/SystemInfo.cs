// Stand-in for UnityEngine's SystemInfo: describes the host machine, with no graphics device.
using System;
using System.Runtime.InteropServices;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string operatingSystem { get { return RuntimeInformation.OSDescription + " " + RuntimeInformation.OSArchitecture; } }
		public static string deviceName { get { return Environment.MachineName; } }

		// No graphics device runs: the values Unity reports when started without graphics.
		public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.Null; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
		public static int graphicsShaderLevel { get { return 0; } }
		public static bool supportsComputeShaders { get { return false; } }
	}
}
