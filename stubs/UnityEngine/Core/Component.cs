// Stand-in for UnityEngine.Component: something attached to a GameObject; forwards look-ups to its GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject { get { return mGameObject; } }

		public Transform transform { get { return mGameObject != null ? mGameObject.mTransform : null; } }

		internal override string GetName() { return mGameObject != null ? mGameObject.name : base.GetName(); }

		internal override void SetName(string value)
		{
			if (mGameObject != null)
				mGameObject.name = value;
			else
				base.SetName(value);
		}

		public string tag
		{
			get { return mGameObject.tag; }
			set { mGameObject.tag = value; }
		}

		public bool CompareTag(string tag) { return mGameObject.CompareTag(tag); }

		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }

		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }

		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }

		public void GetComponents<T>(List<T> results) { mGameObject.GetComponents(results); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }

		public void GetComponentsInChildren<T>(List<T> results) { mGameObject.GetComponentsInChildren(false, results); }

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { mGameObject.GetComponentsInChildren(includeInactive, results); }

		public T GetComponentInParent<T>(bool includeInactive = false) { return mGameObject.GetComponentInParent<T>(includeInactive); }

		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return mGameObject.GetComponentsInParent<T>(includeInactive); }

		public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { mGameObject.GetComponentsInParent(includeInactive, results); }
	}
}
