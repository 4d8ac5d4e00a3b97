// Stand-in for FMODUnity's RuntimeManager: plays no sound; creates event instances that keep their state and hands out the studio system.
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
	public class RuntimeManager : MonoBehaviour
	{
		private static FMOD.Studio.System.State sSystemState = new FMOD.Studio.System.State();
		private static readonly List<EventInstance> sInstances = new List<EventInstance>();

		public static FMOD.Studio.System StudioSystem { get { return new FMOD.Studio.System(sSystemState); } }

		/// <summary>
		/// The instances created so far, in order (stand-in helper for tests).
		/// </summary>
		public static IList<EventInstance> Instances { get { return sInstances.AsReadOnly(); } }

		/// <summary>
		/// Forgets the instances created and every bus setting (stand-in helper for tests).
		/// </summary>
		public static void ClearState()
		{
			sInstances.Clear();
			sSystemState = new FMOD.Studio.System.State();
		}

		/// <summary>
		/// A new instance, not started. Throws EventNotFoundException for an empty path, which names no event.
		/// </summary>
		public static EventInstance CreateInstance(string path)
		{
			CheckPath(path);
			EventInstance instance = new EventInstance(path);
			sInstances.Add(instance);
			return instance;
		}

		public static void PlayOneShot(string path)
		{
			PlayOneShot(path, Vector3.zero);
		}

		/// <summary>
		/// Nothing is heard. An empty path, which names no event, logs a warning and plays nothing.
		/// </summary>
		public static void PlayOneShot(string path, Vector3 position)
		{
			if (string.IsNullOrEmpty(path))
			{
				Debug.LogWarning("[FMOD] Event not found: " + path);
			}
		}

		private static void CheckPath(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				throw new EventNotFoundException(path);
			}
		}
	}
}
