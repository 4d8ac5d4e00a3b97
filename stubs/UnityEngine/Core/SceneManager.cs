// Stand-in for UnityEngine.SceneManagement: scenes the host registers (Host.RegisterScene) are built in code when loaded; loads and unloads complete on the next frame.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1,
	}

	public struct Scene
	{
		readonly int mHandle;

		internal Scene(int handle)
		{
			mHandle = handle;
		}

		internal SceneData Data { get { return Engine.FindScene(mHandle); } }

		public int handle { get { return mHandle; } }

		public string name { get { return Data?.name; } }

		public int buildIndex { get { return Data != null ? Data.buildIndex : -1; } }

		public bool isLoaded { get { var data = Data; return data != null && data.isLoaded; } }

		public bool IsValid() { return Data != null; }

		public GameObject[] GetRootGameObjects()
		{
			var data = Data;
			// An invalid scene gives an empty array here, while Unity throws an ArgumentException
			// for an invalid scene.
			return data != null ? data.roots.ToArray() : new GameObject[0];
		}

		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			rootGameObjects.Clear();
			var data = Data;
			if (data != null)
				rootGameObjects.AddRange(data.roots);
		}

		public static bool operator ==(Scene lhs, Scene rhs) { return lhs.mHandle == rhs.mHandle; }

		public static bool operator !=(Scene lhs, Scene rhs) { return lhs.mHandle != rhs.mHandle; }

		public override bool Equals(object other) { return other is Scene scene && scene.mHandle == mHandle; }

		public override int GetHashCode() { return mHandle; }
	}

	public static class SceneManager
	{

		/// <summary>The first loaded (or loading) scene of that name; an invalid Scene when there is none.</summary>
		public static Scene GetSceneByName(string name)
		{
			var data = Engine.FindSceneByName(name);
			return new Scene(data != null ? data.handle : 0);
		}

		/// <summary>Builds the registered scene at once.</summary>
		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			// Unlike Unity, which finishes a LoadScene on the next frame, this loads the scene at
			// once, and an unregistered name loads nothing.
			if (Engine.CheckSceneRegistered(sceneName))
				Engine.LoadSceneNow(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!Engine.CheckSceneRegistered(sceneName))
				return null;
			return Engine.QueueSceneLoad(sceneName, mode);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return Engine.QueueSceneUnload(Engine.FindSceneByName(sceneName), sceneName);
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			return Engine.QueueSceneUnload(scene.Data, scene.name);
		}
	}
}
