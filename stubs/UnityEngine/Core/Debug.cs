// Stand-in for UnityEngine.Debug: logs to the console (warnings and errors marked, errors on stderr) and to Application.logMessageReceived; DrawLine/DrawRay draw nothing.
using System;
using System.Globalization;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{

		static string Text(object message) { return message != null ? message.ToString() : "Null"; }

		static string Format(string format, object[] args) { return string.Format(CultureInfo.InvariantCulture, format, args); }

		public static void Log(object message) { Console.Out.WriteLine(Text(message)); Application.SendLog(Text(message), "", LogType.Log); }

		/// <summary>
		/// Here the context object is ignored. In Unity it ties the console entry to that object.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }

		public static void LogFormat(string format, params object[] args) { Log(Format(format, args)); }

		public static void LogFormat(Object context, string format, params object[] args) { Log(Format(format, args)); }

		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + Text(message)); Application.SendLog(Text(message), "", LogType.Warning); }

		public static void LogWarning(object message, Object context) { LogWarning(message); }

		public static void LogWarningFormat(string format, params object[] args) { LogWarning(Format(format, args)); }

		public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(Format(format, args)); }

		public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); Application.SendLog(Text(message), "", LogType.Error); }

		public static void LogError(object message, Object context) { LogError(message); }

		public static void LogErrorFormat(string format, params object[] args) { LogError(Format(format, args)); }

		public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(Format(format, args)); }

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("Exception: " + exception);
			Application.SendLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		public static void LogException(Exception exception, Object context) { LogException(exception); }

		/// <summary>
		/// A failed assertion is sent as LogType.Error in this stub. Unity logs it as
		/// LogType.Assert, which this enum lacks.
		/// </summary>
		public static void Assert(bool condition)
		{
			if (!condition)
				LogError("Assertion failed");
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
				LogError(message);
		}

		/// <summary>Pauses the editor in Unity; there is no editor here.</summary>
		public static void Break() { }

		public static void DrawLine(Vector3 start, Vector3 end) { }

		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }

		public static void DrawRay(Vector3 start, Vector3 dir) { }

		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}
}
