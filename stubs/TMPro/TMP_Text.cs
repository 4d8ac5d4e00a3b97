// Stand-in for TextMesh Pro's TMP_Text: the text, font and layout settings of a text graphic; sizes are measured plainly (a fixed advance per character and line), nothing is drawn.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>
	/// Measurement treats every visible character as half an em wide and every line as 1.2 em
	/// high. Rich text tags take no room, except a sprite tag, which is one em wide. With word
	/// wrapping on and a rectangle of some width, lines break between words to fit it.
	/// </summary>
	public abstract class TMP_Text : MaskableGraphic
	{
		private const float kCharacterAdvance = 0.5f;
		private const float kSpriteAdvance = 1f;
		private const float kLineHeight = 1.2f;

		[SerializeField] protected string m_text = string.Empty;
		[SerializeField] protected TMP_FontAsset m_fontAsset;
		[SerializeField] protected Material m_sharedMaterial;
		[SerializeField] protected float m_fontSize = 36f;
		[SerializeField] protected bool m_enableKerning = true;
		[SerializeField] protected int m_maxVisibleCharacters = 99999;
		[SerializeField] protected bool m_isRichText = true;
		[SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
		[SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
		[SerializeField] protected bool m_enableWordWrapping = true;
		[SerializeField] protected Vector4 m_margin = Vector4.zero;

		[NonSerialized] private Material m_fontMaterial;

		public virtual string text
		{
			get { return m_text; }
			set
			{
				if (value == null)
					value = string.Empty;
				if (m_text == value)
					return;
				m_text = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		/// <summary>
		/// Setting a font whose material the text was still using as it came from the old font
		/// takes the new font's material too.
		/// </summary>
		public TMP_FontAsset font
		{
			get { return m_fontAsset; }
			set
			{
				if (m_fontAsset == value)
					return;
				TMP_FontAsset previous = m_fontAsset;
				m_fontAsset = value;
				if (value != null && value.material != null && (m_sharedMaterial == null || (previous != null && m_sharedMaterial == previous.material)))
					m_sharedMaterial = value.material;
				SetAllDirty();
			}
		}

		/// <summary>The material shared with other texts; the font's material when none is set.</summary>
		public virtual Material fontSharedMaterial
		{
			get
			{
				if (m_sharedMaterial == null && m_fontAsset != null)
					return m_fontAsset.material;
				return m_sharedMaterial;
			}
			set
			{
				if (m_sharedMaterial == value)
					return;
				m_sharedMaterial = value;
				m_fontMaterial = null;
				SetMaterialDirty();
			}
		}

		/// <summary>This text's own copy of the shared material, made on first use.</summary>
		public virtual Material fontMaterial
		{
			get
			{
				if (m_fontMaterial == null)
				{
					Material shared = fontSharedMaterial;
					if (shared != null)
						m_fontMaterial = new Material(shared);
				}
				return m_fontMaterial;
			}
			set
			{
				m_fontMaterial = value;
				SetMaterialDirty();
			}
		}

		public float fontSize
		{
			get { return m_fontSize; }
			set
			{
				if (m_fontSize == value)
					return;
				m_fontSize = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public bool enableKerning
		{
			get { return m_enableKerning; }
			set { m_enableKerning = value; }
		}

		/// <summary>Characters past this count are laid out but not shown.</summary>
		public int maxVisibleCharacters
		{
			get { return m_maxVisibleCharacters; }
			set
			{
				if (m_maxVisibleCharacters == value)
					return;
				m_maxVisibleCharacters = value;
				SetVerticesDirty();
			}
		}

		public bool richText
		{
			get { return m_isRichText; }
			set { m_isRichText = value; SetVerticesDirty(); }
		}

		public TextAlignmentOptions alignment
		{
			get { return m_textAlignment; }
			set { m_textAlignment = value; }
		}

		public TextOverflowModes overflowMode
		{
			get { return m_overflowMode; }
			set { m_overflowMode = value; }
		}

		public bool enableWordWrapping
		{
			get { return m_enableWordWrapping; }
			set { m_enableWordWrapping = value; }
		}

		/// <summary>Space kept free inside the rectangle: left, top, right, bottom.</summary>
		public Vector4 margin
		{
			get { return m_margin; }
			set { m_margin = value; SetVerticesDirty(); }
		}

		public float alpha
		{
			get { return color.a; }
			set
			{
				Color current = color;
				current.a = value;
				color = current;
			}
		}

		/// <summary>Width the whole text wants, margins included.</summary>
		public float preferredWidth
		{
			get { return GetPreferredValues(m_text).x; }
		}

		/// <summary>Height the whole text wants, margins included.</summary>
		public float preferredHeight
		{
			get { return GetPreferredValues(m_text).y; }
		}

		/// <summary>Width of the characters actually shown.</summary>
		public float renderedWidth
		{
			get { return Measure(m_text, m_maxVisibleCharacters, WrapWidth()).x; }
		}

		/// <summary>Height of the lines actually shown.</summary>
		public float renderedHeight
		{
			get { return Measure(m_text, m_maxVisibleCharacters, WrapWidth()).y; }
		}

		public void SetText(string sourceText)
		{
			text = sourceText;
		}

		public void SetText(string sourceText, float arg0)
		{
			text = FormatText(sourceText, new[] { arg0 });
		}

		public void SetText(string sourceText, float arg0, float arg1)
		{
			text = FormatText(sourceText, new[] { arg0, arg1 });
		}

		public void SetText(string sourceText, float arg0, float arg1, float arg2)
		{
			text = FormatText(sourceText, new[] { arg0, arg1, arg2 });
		}

		public Vector2 GetPreferredValues()
		{
			return GetPreferredValues(m_text);
		}

		/// <summary>The size the given text would want with this text's settings, margins included.</summary>
		public Vector2 GetPreferredValues(string text)
		{
			Vector2 size = Measure(text, int.MaxValue, WrapWidth());
			if (size == Vector2.zero)
				return size;
			return new Vector2(size.x + m_margin.x + m_margin.z, size.y + m_margin.y + m_margin.w);
		}

		/// <summary>Sizes are measured from the current text and settings whenever they are read, so no mesh waits to be rebuilt.</summary>
		public virtual void ForceMeshUpdate()
		{
		}

		/// <summary>
		/// Replaces {n} with the n-th argument: {n} alone prints the number plainly, {n:k} with a
		/// plain count k prints k decimals, and any other {n:format} is a numeric format pattern
		/// such as 00 or 000.0.
		/// </summary>
		private static string FormatText(string format, float[] args)
		{
			if (string.IsNullOrEmpty(format))
				return string.Empty;

			StringBuilder builder = new StringBuilder(format.Length + 8);
			int i = 0;
			while (i < format.Length)
			{
				char c = format[i];
				if (c == '{')
				{
					int close = format.IndexOf('}', i + 1);
					if (close > i)
					{
						string inner = format.Substring(i + 1, close - i - 1);
						string indexPart = inner;
						string pattern = null;
						int colon = inner.IndexOf(':');
						if (colon >= 0)
						{
							indexPart = inner.Substring(0, colon);
							pattern = inner.Substring(colon + 1);
						}
						int index;
						if (int.TryParse(indexPart, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) && index >= 0 && index < args.Length)
						{
							builder.Append(FormatNumber(args[index], pattern));
							i = close + 1;
							continue;
						}
					}
				}
				builder.Append(c);
				i++;
			}
			return builder.ToString();
		}

		private static string FormatNumber(float value, string pattern)
		{
			if (string.IsNullOrEmpty(pattern))
				return value.ToString("0.#####", CultureInfo.InvariantCulture);

			bool digitsOnly = true;
			foreach (char c in pattern)
			{
				if (c < '0' || c > '9')
				{
					digitsOnly = false;
					break;
				}
			}
			if (digitsOnly && pattern[0] != '0')
			{
				int decimals = Math.Min(15, int.Parse(pattern, CultureInfo.InvariantCulture));
				double rounded = Math.Round((double)value, decimals, MidpointRounding.AwayFromZero);
				return rounded.ToString("F" + decimals, CultureInfo.InvariantCulture);
			}
			return value.ToString(pattern, CultureInfo.InvariantCulture);
		}

		/// <summary>The width lines wrap at, or 0 when they do not wrap.</summary>
		private float WrapWidth()
		{
			if (!m_enableWordWrapping)
				return 0f;
			RectTransform rect = rectTransform;
			if (rect == null)
				return 0f;
			float width = rect.rect.width - m_margin.x - m_margin.z;
			return width > 0f ? width : 0f;
		}

		/// <summary>Width and height of the first maxVisible characters of the text.</summary>
		private Vector2 Measure(string source, int maxVisible, float wrapWidth)
		{
			if (string.IsNullOrEmpty(source) || maxVisible <= 0)
				return Vector2.zero;

			float em = m_fontSize;
			float lineWidth = 0f;
			float widest = 0f;
			int lines = 0;
			int visible = 0;
			bool lineHasContent = false;
			// Width of the line up to the last space, to break there when a word runs over.
			float wordStartWidth = -1f;

			int i = 0;
			while (i < source.Length && visible < maxVisible)
			{
				char c = source[i];
				float advance;

				if (m_isRichText && c == '<')
				{
					int close = source.IndexOf('>', i + 1);
					if (close > i)
					{
						string tag = source.Substring(i + 1, close - i - 1).Trim().ToLowerInvariant();
						i = close + 1;
						if (tag == "br")
						{
							widest = Mathf.Max(widest, lineWidth);
							lines++;
							lineWidth = 0f;
							lineHasContent = false;
							wordStartWidth = -1f;
							continue;
						}
						if (!tag.StartsWith("sprite"))
							continue;
						advance = kSpriteAdvance * em;
					}
					else
					{
						advance = kCharacterAdvance * em;
						i++;
					}
				}
				else if (c == '\n')
				{
					widest = Mathf.Max(widest, lineWidth);
					lines++;
					lineWidth = 0f;
					lineHasContent = false;
					wordStartWidth = -1f;
					i++;
					continue;
				}
				else if (c == '\r')
				{
					i++;
					continue;
				}
				else
				{
					advance = kCharacterAdvance * em;
					i++;
				}

				if (c == ' ')
					wordStartWidth = lineWidth + advance;

				if (wrapWidth > 0f && lineHasContent && lineWidth + advance > wrapWidth && c != ' ')
				{
					// The running word moves to a new line; a word longer than a line breaks where
					// it runs over.
					float carried = wordStartWidth > 0f ? lineWidth - wordStartWidth : 0f;
					float kept = wordStartWidth > 0f ? wordStartWidth - kCharacterAdvance * em : lineWidth;
					widest = Mathf.Max(widest, kept);
					lines++;
					lineWidth = carried;
					wordStartWidth = -1f;
				}

				lineWidth += advance;
				lineHasContent = true;
				visible++;
			}

			widest = Mathf.Max(widest, lineWidth);
			lines++;
			return new Vector2(widest, lines * kLineHeight * em);
		}
	}
}
