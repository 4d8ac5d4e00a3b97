// Stand-in for UnityEngine.Resources: loads JSON assets (ScriptableObjects, prefabs) and text files from Host.ResourcesPath, cached per path.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return AssetStore.Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			return AssetStore.Load(path, systemTypeInstance ?? typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)AssetStore.Load(path, typeof(T));
		}

		public static Object[] LoadAll(string path)
		{
			return AssetStore.LoadAll(path, typeof(Object)).ToArray();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			return AssetStore.LoadAll(path, systemTypeInstance ?? typeof(Object)).ToArray();
		}

		/// <summary>Every asset of type T in the folder and its subfolders, in path order.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var found = AssetStore.LoadAll(path, typeof(T));
			var result = new T[found.Count];
			for (int i = 0; i < result.Length; ++i)
				result[i] = (T)found[i];
			return result;
		}

		/// <summary>Nothing is held that is not in use; returns an operation that is already done.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			var operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}
	}
}
