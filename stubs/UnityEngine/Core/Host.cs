// Stand-in for the Unity player itself: the program or test that drives the engine calls Host to set paths, register scenes and run frames.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		static string sDataPath;
		static string sResourcesPath;

		/// <summary>Application.persistentDataPath; defaults to env LANDETOR_DATA, else "data" under the current directory.</summary>
		public static string DataPath
		{
			get
			{
				if (string.IsNullOrEmpty(sDataPath))
				{
					string env = Environment.GetEnvironmentVariable("LANDETOR_DATA");
					sDataPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Directory.GetCurrentDirectory(), "data");
				}
				return sDataPath;
			}
			set { sDataPath = value; }
		}

		/// <summary>The folder Resources.Load reads; defaults to Resources beside the program.</summary>
		public static string ResourcesPath
		{
			get { return string.IsNullOrEmpty(sResourcesPath) ? Path.Combine(AppContext.BaseDirectory, "Resources") : sResourcesPath; }
			set
			{
				sResourcesPath = value;
				AssetStore.Clear();
			}
		}

		public static bool HasQuit { get; private set; }

		public static int FrameCount { get { return Time.frameCount; } }

		/// <summary>
		/// One frame: time advances, queued scene loads complete, Start runs, then FixedUpdate (as many fixed
		/// steps as the time allows), Update, coroutines, LateUpdate, end-of-frame coroutines and the destroy queue.
		/// After a frame in which Application.Quit was called, every live behaviour gets OnApplicationQuit and HasQuit is set.
		/// </summary>
		public static void Frame(float deltaTime = 1f / 60f)
		{
			if (HasQuit)
				return;
			Engine.Frame(deltaTime);
			if (Application.sQuitRequested)
			{
				HasQuit = true;
				Engine.SendQuit();
			}
		}

		/// <summary>Makes name loadable by SceneManager: build lays out the scene's objects when it loads.</summary>
		public static void RegisterScene(string name, Action<Scene> build)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("A scene needs a name.", nameof(name));
			Engine.RegisterScene(name, build ?? (scene => { }));
		}

		/// <summary>Forgets every object and scene (without messages), the Resources cache, time and the quit flags.</summary>
		public static void Reset()
		{
			Engine.Reset();
			AssetStore.Clear();
			HasQuit = false;
		}
	}
}
