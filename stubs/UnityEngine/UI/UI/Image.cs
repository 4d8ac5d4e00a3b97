// Stand-in for UnityEngine.UI's Image: a sprite graphic with its fill settings; plain, it draws nothing.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		public enum FillMethod
		{
			Horizontal = 0,
			Vertical = 1,
			Radial90 = 2,
			Radial180 = 3,
			Radial360 = 4
		}

		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[SerializeField] private bool m_PreserveAspect;
		[SerializeField] private bool m_FillCenter = true;
		[SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] private float m_FillAmount = 1f;
		[SerializeField] private bool m_FillClockwise = true;
		[SerializeField] private int m_FillOrigin;

		[System.NonSerialized] private Sprite m_OverrideSprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value)
					return;
				m_Sprite = value;
				SetAllDirty();
			}
		}

		/// <summary>Shown instead of <see cref="sprite"/> while set (a sprite-swap transition uses it).</summary>
		public Sprite overrideSprite
		{
			get { return activeSprite; }
			set
			{
				if (m_OverrideSprite == value)
					return;
				m_OverrideSprite = value;
				SetAllDirty();
			}
		}

		private Sprite activeSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
		}

		public Type type
		{
			get { return m_Type; }
			set { m_Type = value; SetVerticesDirty(); }
		}

		public bool preserveAspect
		{
			get { return m_PreserveAspect; }
			set { m_PreserveAspect = value; SetVerticesDirty(); }
		}

		public bool fillCenter
		{
			get { return m_FillCenter; }
			set { m_FillCenter = value; SetVerticesDirty(); }
		}

		public FillMethod fillMethod
		{
			get { return m_FillMethod; }
			set { m_FillMethod = value; SetVerticesDirty(); }
		}

		/// <summary>How much of a Filled image shows, kept within 0..1.</summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set
			{
				float clamped = Mathf.Clamp01(value);
				if (m_FillAmount == clamped)
					return;
				m_FillAmount = clamped;
				SetVerticesDirty();
			}
		}

		public bool fillClockwise
		{
			get { return m_FillClockwise; }
			set { m_FillClockwise = value; SetVerticesDirty(); }
		}

		public int fillOrigin
		{
			get { return m_FillOrigin; }
			set { m_FillOrigin = value; SetVerticesDirty(); }
		}

		/// <summary>Sprite pixels per canvas unit: the sprite's pixels per unit over the canvas reference.</summary>
		public float pixelsPerUnit
		{
			get
			{
				float spritePixelsPerUnit = activeSprite != null ? activeSprite.pixelsPerUnit : 100f;
				Canvas owner = canvas;
				float referencePixelsPerUnit = owner != null ? owner.referencePixelsPerUnit : 100f;
				return spritePixelsPerUnit / referencePixelsPerUnit;
			}
		}

		/// <summary>Sizes the rectangle to the sprite's pixel size (over <see cref="pixelsPerUnit"/>).</summary>
		public override void SetNativeSize()
		{
			Sprite shown = activeSprite;
			RectTransform rect = rectTransform;
			if (shown == null || rect == null)
				return;
			float width = shown.rect.width / pixelsPerUnit;
			float height = shown.rect.height / pixelsPerUnit;
			rect.anchorMax = rect.anchorMin;
			rect.sizeDelta = new Vector2(width, height);
			SetAllDirty();
		}
	}
}
