using UnityEngine;

namespace Landetor
{
	public static class TransformExtensions
	{
		/// <summary>
		/// Destroys every child GameObject. Destroy waits for the end of the frame, so the children
		/// are still counted until then.
		/// </summary>
		public static void ClearChildren(this Transform transform)
		{
			for (int i = transform.childCount - 1; i >= 0; --i)
			{
				Object.Destroy(transform.GetChild(i).gameObject);
			}
		}

		/// <summary>
		/// Destroys every child GameObject at once, so new children can be added in the same frame
		/// without the old ones still being counted.
		/// </summary>
		public static void ClearChildrenImmediate(this Transform transform)
		{
			for (int i = transform.childCount - 1; i >= 0; --i)
			{
				Object.DestroyImmediate(transform.GetChild(i).gameObject);
			}
		}

		/// <summary>
		/// How many parents lie above the transform: 0 for a root.
		/// </summary>
		public static int GetDepth(this Transform transform)
		{
			int depth = 0;
			for (Transform parent = transform.parent; parent != null; parent = parent.parent)
			{
				++depth;
			}
			return depth;
		}

		/// <summary>
		/// Local point to world space (position, rotation and scale applied).
		/// </summary>
		public static Vector3 LocalToWorldPoint(this Transform transform, Vector3 point)
		{
			return transform.TransformPoint(point);
		}

		/// <summary>
		/// Local direction to world space (rotation only).
		/// </summary>
		public static Vector3 LocalToWorldDirection(this Transform transform, Vector3 direction)
		{
			return transform.TransformDirection(direction);
		}

		/// <summary>
		/// World point to the transform's local space.
		/// </summary>
		public static Vector3 WorldToLocalPoint(this Transform transform, Vector3 point)
		{
			return transform.InverseTransformPoint(point);
		}

		/// <summary>
		/// Puts the transform's GameObject and all of its descendants on the layer.
		/// </summary>
		public static void SetLayer(this Transform transform, int layer)
		{
			transform.gameObject.layer = layer;
			for (int i = 0; i < transform.childCount; ++i)
			{
				transform.GetChild(i).SetLayer(layer);
			}
		}
	}
}
