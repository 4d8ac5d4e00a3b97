// Stand-in for UnityEngine.UI's ScrollRect: a content rectangle scrolled inside a viewport; positions are worked out from the two rectangles, with no drag or inertia input.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// A normalized position of 0 shows the bottom (or left) edge of the content and 1 the top (or
	/// right); setting one moves the content by the difference.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType
		{
			Unrestricted = 0,
			Elastic = 1,
			Clamped = 2
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] private float m_Elasticity = 0.1f;
		[SerializeField] private bool m_Inertia = true;
		[SerializeField] private float m_DecelerationRate = 0.135f;
		[SerializeField] private float m_ScrollSensitivity = 1f;
		[SerializeField] private RectTransform m_Viewport;
		/// <summary>
		/// Neither scrollbar is read here. Unity's ScrollRect listens to them and keeps their value
		/// and size in step, but this stub leaves them untouched.
		/// </summary>
		[SerializeField] private Scrollbar m_HorizontalScrollbar;
		[SerializeField] private Scrollbar m_VerticalScrollbar;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		/// <summary>
		/// Apart from its setter, only SetNormalizedPosition writes this, by zeroing an axis. With
		/// no drag or LateUpdate here, it never takes a value from motion and never decays, unlike
		/// in Unity.
		/// </summary>
		private Vector2 m_Velocity;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

		public ScrollRectEvent onValueChanged
		{
			get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); }
			set { m_OnValueChanged = value; }
		}

		/// <summary>The rectangle the content is seen through: the viewport, else this object's own.</summary>
		protected RectTransform viewRect
		{
			get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalizedPosition(0); }
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetNormalizedPosition(1); }
			set { SetNormalizedPosition(value, 1); }
		}

		private float GetNormalizedPosition(int axis)
		{
			Vector2 viewMin, viewMax, contentMin, contentMax;
			if (!GetBounds(out viewMin, out viewMax, out contentMin, out contentMax))
				return 0f;
			float contentSize = contentMax[axis] - contentMin[axis];
			float viewSize = viewMax[axis] - viewMin[axis];
			// Content no larger than the view is either at its start or past it.
			if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
				return viewMin[axis] > contentMin[axis] ? 1f : 0f;
			return (viewMin[axis] - contentMin[axis]) / (contentSize - viewSize);
		}

		private void SetNormalizedPosition(float value, int axis)
		{
			Vector2 viewMin, viewMax, contentMin, contentMax;
			if (!GetBounds(out viewMin, out viewMax, out contentMin, out contentMax))
				return;

			float hiddenLength = (contentMax[axis] - contentMin[axis]) - (viewMax[axis] - viewMin[axis]);
			float contentMinPosition = viewMin[axis] - value * hiddenLength;
			float offset = contentMinPosition - contentMin[axis];
			if (Mathf.Abs(offset) <= 0.01f)
				return;

			Vector2 anchored = m_Content.anchoredPosition;
			anchored[axis] += offset;
			m_Content.anchoredPosition = anchored;
			m_Velocity[axis] = 0f;
			// This stub invokes the event at once on each move. Unity's ScrollRect invokes it from
			// LateUpdate, once the bounds or the content position have changed since the previous
			// frame.
			onValueChanged.Invoke(normalizedPosition);
		}

		/// <summary>The view and content rectangles, both in the view's local space.</summary>
		private bool GetBounds(out Vector2 viewMin, out Vector2 viewMax, out Vector2 contentMin, out Vector2 contentMax)
		{
			viewMin = viewMax = contentMin = contentMax = Vector2.zero;
			RectTransform view = viewRect;
			if (m_Content == null || view == null)
				return false;

			Rect viewArea = view.rect;
			viewMin = viewArea.min;
			viewMax = viewArea.max;

			Rect contentArea = m_Content.rect;
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
			Vector2 max = new Vector2(float.MinValue, float.MinValue);
			Vector2[] corners =
			{
				new Vector2(contentArea.xMin, contentArea.yMin),
				new Vector2(contentArea.xMin, contentArea.yMax),
				new Vector2(contentArea.xMax, contentArea.yMax),
				new Vector2(contentArea.xMax, contentArea.yMin)
			};
			foreach (Vector2 corner in corners)
			{
				Vector3 local = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(corner.x, corner.y, 0f)));
				min = Vector2.Min(min, new Vector2(local.x, local.y));
				max = Vector2.Max(max, new Vector2(local.x, local.y));
			}
			contentMin = min;
			contentMax = max;
			return true;
		}
	}
}
