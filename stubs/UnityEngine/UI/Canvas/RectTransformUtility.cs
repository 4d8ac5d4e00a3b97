// Stand-in for UnityEngine's RectTransformUtility: screen/rectangle conversions, worked out with plain ray and plane math.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		/// <summary>With no camera (an overlay canvas) world and screen space are the same.</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
				return new Vector2(worldPoint.x, worldPoint.y);
			Vector3 screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(screen.x, screen.y);
		}

		/// <summary>Where the ray through the screen point meets the plane of the rectangle.</summary>
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Ray ray = ScreenPointToRay(rect, cam, screenPoint);
			Vector3 normal = rect.rotation * Vector3.back;
			float denominator = Vector3.Dot(ray.direction, normal);
			if (Mathf.Abs(denominator) < 1e-6f)
				return false;
			float distance = Vector3.Dot(rect.position - ray.origin, normal) / denominator;
			if (distance < 0f)
				return false;
			worldPoint = ray.origin + ray.direction * distance;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 worldPoint;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
				return false;
			Vector3 local = rect.InverseTransformPoint(worldPoint);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}

		private static Ray ScreenPointToRay(RectTransform rect, Camera cam, Vector2 screenPoint)
		{
			if (cam != null)
				return cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f));
			// An overlay canvas is looked at straight along +z from in front of the rectangle.
			return new Ray(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - 100f), Vector3.forward);
		}
	}
}
