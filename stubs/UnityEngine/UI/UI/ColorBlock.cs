// Stand-in for UnityEngine.UI's ColorBlock, SpriteState and AnimationTriggers: what a Selectable shows in each state.
using System;

namespace UnityEngine.UI
{
	/// <summary>
	/// Unity's ColorBlock also defines Equals, GetHashCode and the == and != operators; this stub
	/// defines none, so == does not compile and Equals is the default struct comparison.
	/// </summary>
	[Serializable]
	public struct ColorBlock
	{
		[SerializeField] private Color m_NormalColor;
		[SerializeField] private Color m_HighlightedColor;
		[SerializeField] private Color m_PressedColor;
		[SerializeField] private Color m_SelectedColor;
		[SerializeField] private Color m_DisabledColor;
		[SerializeField] private float m_ColorMultiplier;
		[SerializeField] private float m_FadeDuration;

		public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
		public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
		public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
		public Color selectedColor { get { return m_SelectedColor; } set { m_SelectedColor = value; } }
		public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }
		public float colorMultiplier { get { return m_ColorMultiplier; } set { m_ColorMultiplier = value; } }
		public float fadeDuration { get { return m_FadeDuration; } set { m_FadeDuration = value; } }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock block = new ColorBlock();
				block.m_NormalColor = new Color(1f, 1f, 1f, 1f);
				block.m_HighlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f);
				block.m_PressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f);
				block.m_SelectedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f);
				block.m_DisabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f);
				block.m_ColorMultiplier = 1f;
				block.m_FadeDuration = 0.1f;
				return block;
			}
		}
	}

	/// <summary>
	/// SpriteState here also lacks the typed Equals that Unity's defines.
	/// </summary>
	[Serializable]
	public struct SpriteState
	{
		[SerializeField] private Sprite m_HighlightedSprite;
		[SerializeField] private Sprite m_PressedSprite;
		[SerializeField] private Sprite m_SelectedSprite;
		[SerializeField] private Sprite m_DisabledSprite;

		public Sprite highlightedSprite { get { return m_HighlightedSprite; } set { m_HighlightedSprite = value; } }
		public Sprite pressedSprite { get { return m_PressedSprite; } set { m_PressedSprite = value; } }
		public Sprite selectedSprite { get { return m_SelectedSprite; } set { m_SelectedSprite = value; } }
		public Sprite disabledSprite { get { return m_DisabledSprite; } set { m_DisabledSprite = value; } }
	}

	[Serializable]
	public class AnimationTriggers
	{
		[SerializeField] private string m_NormalTrigger = "Normal";
		[SerializeField] private string m_HighlightedTrigger = "Highlighted";
		[SerializeField] private string m_PressedTrigger = "Pressed";
		[SerializeField] private string m_SelectedTrigger = "Selected";
		[SerializeField] private string m_DisabledTrigger = "Disabled";

		public string normalTrigger { get { return m_NormalTrigger; } set { m_NormalTrigger = value; } }
		public string highlightedTrigger { get { return m_HighlightedTrigger; } set { m_HighlightedTrigger = value; } }
		public string pressedTrigger { get { return m_PressedTrigger; } set { m_PressedTrigger = value; } }
		public string selectedTrigger { get { return m_SelectedTrigger; } set { m_SelectedTrigger = value; } }
		public string disabledTrigger { get { return m_DisabledTrigger; } set { m_DisabledTrigger = value; } }
	}
}
