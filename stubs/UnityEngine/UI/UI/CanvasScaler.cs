// Stand-in for UnityEngine.UI's CanvasScaler: how a canvas scales with the screen; its scale factor is worked out from Screen when enabled.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	[DisallowMultipleComponent]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize = 0,
			ScaleWithScreenSize = 1,
			ConstantPhysicalSize = 2
		}

		public enum ScreenMatchMode
		{
			MatchWidthOrHeight = 0,
			Expand = 1,
			Shrink = 2
		}

		[SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
		[SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
		[SerializeField] protected float m_ScaleFactor = 1f;
		[SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
		[SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
		[SerializeField] protected float m_MatchWidthOrHeight;

		public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; Handle(); } }
		public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); Handle(); } }

		protected override void OnEnable()
		{
			base.OnEnable();
			Handle();
		}

		/// <summary>The screen can change size, so the scale is worked out again every frame.</summary>
		protected virtual void Update()
		{
			Handle();
		}

		/// <summary>Sets the canvas scale factor for the current screen size.</summary>
		protected virtual void Handle()
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null)
				return;

			float scale = m_ScaleFactor;
			if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0f && m_ReferenceResolution.y > 0f)
			{
				float widthScale = Screen.width / m_ReferenceResolution.x;
				float heightScale = Screen.height / m_ReferenceResolution.y;
				switch (m_ScreenMatchMode)
				{
					case ScreenMatchMode.Expand:
						scale = Mathf.Min(widthScale, heightScale);
						break;
					case ScreenMatchMode.Shrink:
						scale = Mathf.Max(widthScale, heightScale);
						break;
					default:
						// Interpolated in log space so halfway between double and half is one.
						float logWidth = Mathf.Log(widthScale, 2f);
						float logHeight = Mathf.Log(heightScale, 2f);
						scale = Mathf.Pow(2f, Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight));
						break;
				}
			}
			if (scale > 0f && !float.IsInfinity(scale) && !float.IsNaN(scale))
				canvas.scaleFactor = scale;
			canvas.referencePixelsPerUnit = m_ReferencePixelsPerUnit;
		}
	}
}
