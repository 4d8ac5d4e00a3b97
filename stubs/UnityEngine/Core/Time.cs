// Stand-in for UnityEngine.Time: frame and fixed-step clocks advanced by Host.Frame; game time is scaled by timeScale.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal const float kMaximumDeltaTime = 1f / 3f;

		internal static float sTime;
		internal static float sDeltaTime;
		internal static float sUnscaledTime;
		internal static float sUnscaledDeltaTime;
		internal static float sFixedTime;
		internal static float sTimeScale = 1f;
		internal static float sFixedDeltaTime = 0.02f;
		internal static float sLevelLoadTime;
		internal static int sFrameCount;
		internal static bool sInFixedStep;

		internal static void Reset()
		{
			sTime = sDeltaTime = sUnscaledTime = sUnscaledDeltaTime = sFixedTime = sLevelLoadTime = 0f;
			sTimeScale = 1f;
			sFixedDeltaTime = 0.02f;
			sFrameCount = 0;
			sInFixedStep = false;
		}

		/// <summary>Game time in seconds; inside FixedUpdate the time of the fixed step.</summary>
		public static float time { get { return sInFixedStep ? sFixedTime : sTime; } }

		/// <summary>Scaled seconds of this frame; inside FixedUpdate the fixed step.</summary>
		public static float deltaTime { get { return sInFixedStep ? sFixedDeltaTime : sDeltaTime; } }

		public static float unscaledTime { get { return sUnscaledTime; } }

		public static float unscaledDeltaTime { get { return sUnscaledDeltaTime; } }

		/// <summary>Seconds since start, unaffected by timeScale (advanced by the frames the host runs).</summary>
		public static float realtimeSinceStartup { get { return sUnscaledTime; } }

		public static float fixedDeltaTime
		{
			get { return sFixedDeltaTime; }
			set { sFixedDeltaTime = Math.Max(value, 0.0001f); }
		}

		/// <summary>The unscaled interval between fixed steps; the fixed step itself while time is stopped.</summary>
		public static float fixedUnscaledDeltaTime
		{
			get { return sTimeScale > 0f ? Math.Min(sFixedDeltaTime / sTimeScale, kMaximumDeltaTime) : sFixedDeltaTime; }
		}

		public static float timeScale
		{
			get { return sTimeScale; }
			set { sTimeScale = Math.Max(0f, value); }
		}

		public static int frameCount { get { return sFrameCount; } }

	}
}
