// Stand-in internals for UnityEngine.Object.Instantiate: clones a GameObject tree (new components, serialized fields copied, inner references remapped) or a single object.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool hasPose, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null) || original.mDestroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			switch (original)
			{
				case GameObject go:
					return CloneTree(go, parent, worldPositionStays, hasPose, position, rotation, out _);
				case Component component:
					CloneTree(component.mGameObject, parent, worldPositionStays, hasPose, position, rotation, out var map);
					return map[component];
				case ScriptableObject scriptable:
					var copy = ScriptableObject.CreateSilently(scriptable.GetType());
					if (copy == null)
						return null;
					SerializedFields.CopyFields(scriptable, copy, scriptable.GetType(), null, 0);
					copy.name = scriptable.name + "(Clone)";
					Engine.SendScriptableCreated(copy);
					return copy;
				default:
					return CloneOther(original);
			}
		}

		/// <summary>Other engine objects (materials, textures...): a copy constructor when the type has one, else a field-by-field copy.</summary>
		static Object CloneOther(Object original)
		{
			var type = original.GetType();
			var copyConstructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { type }, null);
			var clone = copyConstructor != null ? (Object)copyConstructor.Invoke(new object[] { original }) : original.CloneMemberwise();
			clone.name = original.name + "(Clone)";
			return clone;
		}

		static GameObject CloneTree(GameObject original, Transform parent, bool worldPositionStays, bool hasPose, Vector3 position, Quaternion rotation, out Dictionary<Object, Object> map)
		{
			map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			var scene = parent != null ? parent.mGameObject.mScene : Engine.CurrentTargetScene;
			var root = CreateNode(original, null, scene, map, pairs);
			root.name = original.name + "(Clone)";
			root.mActiveSelf = false;

			foreach (var pair in pairs)
			{
				if (pair.Key is Behaviour behaviour)
					((Behaviour)pair.Value).mEnabled = behaviour.mEnabled;
				SerializedFields.CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
			}

			var rootTransform = root.mTransform;
			var originalTransform = original.mTransform;
			if (parent != null)
			{
				rootTransform.Detach();
				rootTransform.Attach(parent);
			}
			if (hasPose)
			{
				rootTransform.position = position;
				rootTransform.rotation = rotation;
			}
			else if (parent == null || worldPositionStays)
			{
				rootTransform.position = originalTransform.position;
				rootTransform.rotation = originalTransform.rotation;
				if (parent != null)
					rootTransform.localScale = Transform.DivideScale(originalTransform.lossyScale, parent.lossyScale);
			}

			bool before = Engine.IsRunning(root);
			root.mActiveSelf = original.mActiveSelf;
			Engine.OnActivationChanged(root, before);
			return root;
		}

		static GameObject CreateNode(GameObject original, Transform parent, SceneData scene, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(original.name, parent == null ? scene : null, original.mTransform is RectTransform);
			go.mActiveSelf = original.mActiveSelf;
			go.layer = original.layer;
			go.tag = original.tag;
			go.mTransform.CopyFrom(original.mTransform);
			if (parent != null)
				go.mTransform.Attach(parent);
			map[original] = go;
			foreach (var component in original.mComponents)
			{
				if (component is Transform)
				{
					map[component] = go.mTransform;
					continue;
				}
				var clone = go.CreateComponent(component.GetType());
				if (clone == null)
					continue;
				map[component] = clone;
				pairs.Add(new KeyValuePair<Component, Component>(component, clone));
			}
			foreach (var child in original.mTransform.mChildren)
				CreateNode(child.mGameObject, go.mTransform, scene, map, pairs);
			return go;
		}
	}
}
