// Stand-in for UnityEngine.GameObject: a node of the scene tree holding components, with activation, layer, tag and component look-ups.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal Transform mTransform;
		internal SceneData mScene;
		internal bool mActiveSelf = true;
		int mLayer;
		string mTag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, Engine.CurrentTargetScene, false)
		{
		}

		public GameObject(string name, params Type[] components)
			: this(name, Engine.CurrentTargetScene, Array.IndexOf(components ?? Type.EmptyTypes, typeof(RectTransform)) >= 0)
		{
			if (components != null)
			{
				foreach (var type in components)
				{
					if (type != typeof(RectTransform))
						AddComponent(type);
				}
			}
		}

		/// <summary>Creates a root in the given scene (null: an asset outside every scene).</summary>
		internal GameObject(string name, SceneData scene, bool rectTransform)
		{
			this.name = name;
			mScene = scene;
			mTransform = rectTransform ? new RectTransform() : new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			scene?.roots.Add(this);
		}

		public Transform transform { get { return mTransform; } }

		public GameObject gameObject { get { return this; } }

		public Scene scene { get { return new Scene(mScene != null ? mScene.handle : 0); } }

		public int layer
		{
			get { return mLayer; }
			// This stub stores any int. Unity rejects a layer outside 0 to 31 with an error.
			set { mLayer = value; }
		}

		public string tag
		{
			get { return mTag; }
			// This stub accepts any tag. Unity throws for a tag that is not defined in the tag
			// manager.
			set { mTag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag) { return mTag == tag; }

		public bool activeSelf { get { return mActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (var t = mTransform; t != null; t = t.mParent)
				{
					if (!t.mGameObject.mActiveSelf)
						return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value)
				return;
			bool before = Engine.IsRunning(this);
			mActiveSelf = value;
			Engine.OnActivationChanged(this, before);
		}

		// AddComponent ----------------------------------------------------------------------------

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (mDestroyed)
			{
				Debug.LogError("Can't add a component to a destroyed GameObject.");
				return null;
			}
			if (componentType == typeof(Transform))
				return mTransform;
			if (componentType == typeof(RectTransform))
				return ConvertToRectTransform();
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			if (componentType.IsDefined(typeof(DisallowMultipleComponent), true))
			{
				foreach (var existing in mComponents)
				{
					if (existing.GetType() == componentType)
					{
						Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added to the game object!");
						return null;
					}
				}
			}
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (required != null && !required.IsAbstract && GetComponent(required) == null)
						AddComponent(required);
				}
			}
			var component = CreateComponent(componentType);
			if (component != null)
				Engine.OnComponentAdded(component);
			return component;
		}

		/// <summary>Creates and attaches a component without running any message.</summary>
		internal Component CreateComponent(Type componentType)
		{
			Component component;
			try
			{
				component = (Component)Activator.CreateInstance(componentType, true);
			}
			catch (Exception e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			component.mGameObject = this;
			SerializedFields.EnsureDefaults(component, 0);
			mComponents.Add(component);
			return component;
		}

		RectTransform ConvertToRectTransform()
		{
			if (mTransform is RectTransform rect)
				return rect;
			var old = mTransform;
			rect = new RectTransform();
			rect.mGameObject = this;
			rect.mParent = old.mParent;
			rect.CopyFrom(old);
			if (old.mParent != null)
				old.mParent.mChildren[old.mParent.mChildren.IndexOf(old)] = rect;
			rect.mChildren.AddRange(old.mChildren);
			foreach (var child in rect.mChildren)
				child.mParent = rect;
			old.mChildren.Clear();
			mComponents[mComponents.IndexOf(old)] = rect;
			mTransform = rect;
			old.mDestroyed = true;
			return rect;
		}

		// GetComponent ----------------------------------------------------------------------------

		public T GetComponent<T>()
		{
			foreach (var component in mComponents)
			{
				if (component is T found)
					return found;
			}
			return default;
		}

		public Component GetComponent(Type type)
		{
			foreach (var component in mComponents)
			{
				if (type.IsInstanceOfType(component))
					return component;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var results = new List<T>();
			GetComponents(results);
			return results.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (var component in mComponents)
			{
				if (component is T found)
					results.Add(found);
			}
		}

		/// <summary>
		/// This object is always searched; a child (with everything under it) only when it is
		/// active itself or includeInactive is set.
		/// </summary>
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return FindInChildren<T>(this, includeInactive);
		}

		static T FindInChildren<T>(GameObject go, bool includeInactive)
		{
			foreach (var component in go.mComponents)
			{
				if (component is T found)
					return found;
			}
			foreach (var child in go.mTransform.mChildren)
			{
				if (!includeInactive && !child.mGameObject.mActiveSelf)
					continue;
				var found = FindInChildren<T>(child.mGameObject, includeInactive);
				if (found != null)
					return found;
			}
			return default;
		}

		/// <summary>
		/// This object is always searched; a child (with everything under it) only when it is
		/// active itself or includeInactive is set.
		/// </summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var results = new List<T>();
			GetComponentsInChildren(includeInactive, results);
			return results.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			CollectInChildren(this, includeInactive, results);
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> results)
		{
			foreach (var component in go.mComponents)
			{
				if (component is T found)
					results.Add(found);
			}
			foreach (var child in go.mTransform.mChildren)
			{
				if (includeInactive || child.mGameObject.mActiveSelf)
					CollectInChildren(child.mGameObject, includeInactive, results);
			}
		}

		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			for (var t = mTransform; t != null; t = t.mParent)
			{
				var go = t.mGameObject;
				if (!includeInactive && !go.activeInHierarchy)
					continue;
				foreach (var component in go.mComponents)
				{
					if (component is T found)
						return found;
				}
			}
			return default;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var results = new List<T>();
			GetComponentsInParent(includeInactive, results);
			return results.ToArray();
		}

		public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			for (var t = mTransform; t != null; t = t.mParent)
			{
				var go = t.mGameObject;
				if (!includeInactive && !go.activeInHierarchy)
					continue;
				foreach (var component in go.mComponents)
				{
					if (component is T found)
						results.Add(found);
				}
			}
		}

		// Find ------------------------------------------------------------------------------------

		/// <summary>Finds an active GameObject in the loaded scenes by name, or by a path such as "Canvas/Panel".</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			foreach (var scene in Engine.LoadedScenesWithPersistent())
			{
				foreach (var root in scene.roots.ToArray())
				{
					GameObject found;
					if (slash >= 0)
					{
						if (root.name != path.Substring(0, slash))
							continue;
						var child = root.mTransform.Find(path.Substring(slash + 1));
						found = child != null ? child.mGameObject : null;
					}
					else
					{
						found = FindByName(root, path);
					}
					if (found != null && !found.mDestroyed && found.activeInHierarchy)
						return found;
				}
			}
			return null;
		}

		static GameObject FindByName(GameObject go, string name)
		{
			if (!go.mActiveSelf)
				return null;
			if (go.name == name)
				return go;
			foreach (var child in go.mTransform.mChildren)
			{
				var found = FindByName(child.mGameObject, name);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
