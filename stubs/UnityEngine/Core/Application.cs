// Stand-in for UnityEngine.Application: paths under Host.DataPath, version, Quit (ends the host's frame loop), logMessageReceived (every Debug.Log*; an exception in a callback is logged to the console and goes no further); OpenURL opens nothing.
using System;
using System.IO;

namespace UnityEngine
{
	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4,
	}

	public static class Application
	{
		internal static bool sQuitRequested;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Every Debug.Log* message, as it is logged.</summary>
		public static event LogCallback logMessageReceived;

		/// <summary>
		/// An exception thrown by a callback is written to the console, as Debug.LogException
		/// writes it, and goes no further.
		/// </summary>
		internal static void SendLog(string condition, string stackTrace, LogType type)
		{
			try
			{
				logMessageReceived?.Invoke(condition, stackTrace, type);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Exception: " + e);
			}
		}

		public static bool isPlaying { get { return true; } }

		public static string version { get { return "1.0"; } }

		/// <summary>Host.DataPath, created on first use.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Host.DataPath;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath { get { return Path.Combine(Host.DataPath, "App"); } }

		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

		/// <summary>Asks the host to quit: OnApplicationQuit is sent at the end of the current frame.</summary>
		public static void Quit()
		{
			sQuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		/// <summary>True for the scenes the host has registered.</summary>
		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return Engine.IsSceneRegistered(levelName);
		}
	}
}
