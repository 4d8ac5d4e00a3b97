// Stand-in for UnityEngine.Object: instance ids, names, Unity's fake-null equality, Instantiate, Destroy and FindObject(s)OfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int sNextInstanceId;
		static readonly Dictionary<int, WeakReference<Object>> sById = new Dictionary<int, WeakReference<Object>>();
		static int sPurgeAt = 4096;

		internal int mInstanceId;
		internal bool mDestroyed;
		internal bool mIsAsset;
		internal bool mDestroyQueued;
		string mName = string.Empty;

		public Object()
		{
			AssignId();
		}

		internal void AssignId()
		{
			// Ids here count up from 1 for every object, whereas Unity gives objects made at run
			// time negative instance ids.
			mInstanceId = ++sNextInstanceId;
			mDestroyed = false;
			mDestroyQueued = false;
			if (sById.Count >= sPurgeAt)
			{
				var dead = new List<int>();
				foreach (var pair in sById)
				{
					if (!pair.Value.TryGetTarget(out var o) || o.mDestroyed)
						dead.Add(pair.Key);
				}
				foreach (int id in dead)
					sById.Remove(id);
				sPurgeAt = Math.Max(4096, sById.Count * 2);
			}
			sById[mInstanceId] = new WeakReference<Object>(this);
		}

		internal static Object FindById(int id)
		{
			return sById.TryGetValue(id, out var weak) && weak.TryGetTarget(out var o) && !o.mDestroyed ? o : null;
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return mName; }
		internal virtual void SetName(string value) { mName = value ?? string.Empty; }

		public int GetInstanceID() { return mInstanceId; }

		public override string ToString()
		{
			return mDestroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}

		public override int GetHashCode() { return mInstanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }

		public static bool operator ==(Object x, Object y)
		{
			if (ReferenceEquals(x, y))
				return true;
			return IsNull(x) && IsNull(y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		// Instantiate ----------------------------------------------------------------------------

		public static Object Instantiate(Object original)
		{
			return ObjectCloner.Instantiate(original, null, false, false, default, default);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return ObjectCloner.Instantiate(original, parent, false, false, default, default);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return ObjectCloner.Instantiate(original, parent, instantiateInWorldSpace, false, default, default);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return ObjectCloner.Instantiate(original, null, false, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return ObjectCloner.Instantiate(original, parent, false, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		internal Object CloneMemberwise()
		{
			var clone = (Object)MemberwiseClone();
			clone.AssignId();
			clone.mIsAsset = false;
			return clone;
		}

		// Destroy ---------------------------------------------------------------------------------

		/// <summary>Destroys the object at the end of this frame, or once t seconds of game time have passed.</summary>
		public static void Destroy(Object obj, float t)
		{
			Engine.QueueDestroy(obj, t);
		}

		public static void Destroy(Object obj)
		{
			Engine.QueueDestroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Engine.DontDestroyOnLoad(target);
		}

		// Find ------------------------------------------------------------------------------------

		public static T FindObjectOfType<T>() where T : Object
		{
			var found = Engine.FindObjectsOfType(typeof(T), true);
			return found.Count > 0 ? (T)found[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = Engine.FindObjectsOfType(typeof(T), false);
			var result = new T[found.Count];
			for (int i = 0; i < result.Length; ++i)
				result[i] = (T)found[i];
			return result;
		}

		public static Object FindObjectOfType(Type type)
		{
			var found = Engine.FindObjectsOfType(type, true);
			return found.Count > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.FindObjectsOfType(type, false).ToArray();
		}
	}
}
