// Stand-in for UnityEngine.ScriptableObject: a data object outside the scene tree; Awake/OnEnable run when it is created or loaded.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			var instance = CreateSilently(type);
			if (instance != null)
				Engine.SendScriptableCreated(instance);
			return instance;
		}

		/// <summary>Runs the constructor only; the caller sends Awake/OnEnable once fields are filled.</summary>
		internal static ScriptableObject CreateSilently(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("Instance of " + type + " couldn't be created because it is not a ScriptableObject type.");
				return null;
			}
			try
			{
				var instance = (ScriptableObject)Activator.CreateInstance(type, true);
				SerializedFields.EnsureDefaults(instance, 0);
				return instance;
			}
			catch (Exception e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}
	}
}
