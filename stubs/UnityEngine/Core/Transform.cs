// Stand-in for UnityEngine.Transform: a real parent/child tree with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1,
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		internal Vector3 mLocalPosition = new Vector3(0f, 0f, 0f);
		internal Quaternion mLocalRotation = new Quaternion(0f, 0f, 0f, 1f);
		internal Vector3 mLocalScale = new Vector3(1f, 1f, 1f);

		internal Transform()
		{
		}

		/// <summary>The stored local position; RectTransform derives it from its anchors.</summary>
		internal virtual Vector3 LocalPos
		{
			get { return mLocalPosition; }
			set { mLocalPosition = value; }
		}

		/// <summary>Copies the local placement of another transform (Instantiate, RectTransform conversion).</summary>
		internal virtual void CopyFrom(Transform source)
		{
			LocalPos = source.LocalPos;
			mLocalRotation = source.mLocalRotation;
			mLocalScale = source.mLocalScale;
		}

		public bool hasChanged { get; set; } = true;

		// Local values ----------------------------------------------------------------------------

		public Vector3 localPosition
		{
			get { return LocalPos; }
			set { LocalPos = value; hasChanged = true; }
		}

		public Quaternion localRotation
		{
			get { return mLocalRotation; }
			set { mLocalRotation = Quaternion.Normalize(value); hasChanged = true; }
		}

		public Vector3 localScale
		{
			get { return mLocalScale; }
			set { mLocalScale = value; hasChanged = true; }
		}

		public Vector3 localEulerAngles
		{
			get { return mLocalRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		// World values ----------------------------------------------------------------------------

		public Vector3 position
		{
			get { return mParent != null ? mParent.TransformPoint(LocalPos) : LocalPos; }
			set { localPosition = mParent != null ? mParent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return mParent != null ? mParent.rotation * mLocalRotation : mLocalRotation; }
			set { localRotation = mParent != null ? Quaternion.Inverse(mParent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// Multiplies scales per axis and ignores rotation, unlike Unity, whose lossyScale also
			// accounts for rotated, non-uniformly scaled parents.
			get { return mParent != null ? Vector3.Scale(mParent.lossyScale, mLocalScale) : mLocalScale; }
		}

		public Vector3 forward
		{
			get { return rotation * new Vector3(0f, 0f, 1f); }
			set { rotation = Quaternion.LookRotation(value, new Vector3(0f, 1f, 0f)); }
		}

		public Vector3 right { get { return rotation * new Vector3(1f, 0f, 0f); } }

		public Vector3 up { get { return rotation * new Vector3(0f, 1f, 0f); } }

		public Matrix4x4 localToWorldMatrix { get { return LocalToWorld(); } }

		Matrix4x4 LocalToWorld()
		{
			var local = Matrix4x4.TRS(LocalPos, mLocalRotation, mLocalScale);
			return mParent != null ? mParent.LocalToWorld() * local : local;
		}

		/// <summary>a / b per component, with 0 where b is 0.</summary>
		internal static Vector3 DivideScale(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
		}

		// Conversions -----------------------------------------------------------------------------

		public Vector3 TransformPoint(Vector3 position)
		{
			var p = mLocalRotation * Vector3.Scale(mLocalScale, position) + LocalPos;
			return mParent != null ? mParent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			var p = mParent != null ? mParent.InverseTransformPoint(position) : position;
			return DivideScale(Quaternion.Inverse(mLocalRotation) * (p - LocalPos), mLocalScale);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 TransformVector(Vector3 vector)
		{
			var v = mLocalRotation * Vector3.Scale(mLocalScale, vector);
			return mParent != null ? mParent.TransformVector(v) : v;
		}

		// Motion ----------------------------------------------------------------------------------

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
		}

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			var delta = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
				localRotation = mLocalRotation * delta;
			else
				rotation = delta * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target)
		{
			if (target != null)
				LookAt(target.position, new Vector3(0f, 1f, 0f));
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			if (target != null)
				LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, new Vector3(0f, 1f, 0f));
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var direction = worldPosition - position;
			if (direction.x != 0f || direction.y != 0f || direction.z != 0f)
				rotation = Quaternion.LookRotation(direction, worldUp);
		}

		// Hierarchy -------------------------------------------------------------------------------

		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				var t = this;
				while (t.mParent != null)
					t = t.mParent;
				return t;
			}
		}

		public int childCount { get { return mChildren.Count; } }

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, while Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) { return mChildren[index]; }

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, mParent))
				return;
			if (parent != null && parent.IsChildOf(this))
			{
				Debug.LogError("Can't make " + name + " a child of its own descendant " + parent.name + ".");
				return;
			}
			var go = mGameObject;
			bool before = Engine.IsRunning(go);
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			Detach();
			Attach(parent);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				localScale = parent != null ? DivideScale(worldScale, parent.lossyScale) : worldScale;
			}
			hasChanged = true;
			Engine.OnActivationChanged(go, before);
		}

		internal void Detach()
		{
			if (mParent != null)
				mParent.mChildren.Remove(this);
			else
				mGameObject.mScene?.roots.Remove(mGameObject);
			mParent = null;
		}

		/// <summary>Links under parent (or as a root of the current scene) and moves the subtree to the parent's scene.</summary>
		internal void Attach(Transform parent)
		{
			mParent = parent;
			if (parent != null)
			{
				parent.mChildren.Add(this);
				SetScene(parent.mGameObject.mScene);
			}
			else
			{
				mGameObject.mScene?.roots.Add(mGameObject);
			}
		}

		internal void SetScene(SceneData scene)
		{
			mGameObject.mScene = scene;
			foreach (var child in mChildren)
				child.SetScene(scene);
		}

		public bool IsChildOf(Transform parent)
		{
			for (var t = this; t != null; t = t.mParent)
			{
				if (ReferenceEquals(t, parent))
					return true;
			}
			return false;
		}

		List<GameObject> SiblingRoots { get { return mGameObject.mScene != null ? mGameObject.mScene.roots : null; } }

		public int GetSiblingIndex()
		{
			if (mParent != null)
				return mParent.mChildren.IndexOf(this);
			var roots = SiblingRoots;
			return roots != null ? roots.IndexOf(mGameObject) : 0;
		}

		public void SetSiblingIndex(int index)
		{
			if (mParent != null)
				Move(mParent.mChildren, this, index);
			else if (SiblingRoots != null)
				Move(SiblingRoots, mGameObject, index);
		}

		static void Move<T>(List<T> list, T item, int index)
		{
			list.Remove(item);
			if (index < 0)
				index = 0;
			list.Insert(index > list.Count ? list.Count : index, item);
		}

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		/// <summary>Finds a descendant by a path of child names such as "Panel/Options".</summary>
		public Transform Find(string n)
		{
			if (n == null)
				return null;
			var current = this;
			foreach (var part in n.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (var child in current.mChildren)
				{
					if (child.mGameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}

		/// <summary>Enumerates the direct children, by index, as Unity does.</summary>
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < mChildren.Count; ++i)
				yield return mChildren[i];
		}
	}
}
