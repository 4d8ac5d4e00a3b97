// Stand-in for UnityEngine.UI's RawImage: a texture graphic; plain, it draws nothing.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;
		[SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture == value)
					return;
				m_Texture = value;
				SetVerticesDirty();
				SetMaterialDirty();
			}
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set { m_UVRect = value; SetVerticesDirty(); }
		}

		/// <summary>Sizes the rectangle to the shown part of the texture, in pixels.</summary>
		public override void SetNativeSize()
		{
			RectTransform rect = rectTransform;
			if (m_Texture == null || rect == null)
				return;
			int width = Mathf.RoundToInt(m_Texture.width * m_UVRect.width);
			int height = Mathf.RoundToInt(m_Texture.height * m_UVRect.height);
			rect.anchorMax = rect.anchorMin;
			rect.sizeDelta = new Vector2(width, height);
		}
	}
}
