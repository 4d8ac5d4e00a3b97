// Stand-in for TextMesh Pro's TMP_InputField: an editable text field whose text code sets and reads; no keyboard reaches it.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>
	/// The text is cut to <see cref="characterLimit"/> (when above 0), shown on the text component,
	/// and the placeholder shows only while it is empty.
	/// </summary>
	public class TMP_InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[SerializeField] protected TMP_Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] protected int m_CharacterLimit;
		[SerializeField] protected bool m_ReadOnly;
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		public TMP_Text textComponent
		{
			get { return m_TextComponent; }
			set { m_TextComponent = value; UpdateLabel(); }
		}

		public Graphic placeholder
		{
			get { return m_Placeholder; }
			set { m_Placeholder = value; UpdateLabel(); }
		}

		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				SetText(m_Text, true);
			}
		}

		public bool readOnly
		{
			get { return m_ReadOnly; }
			set { m_ReadOnly = value; }
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged ?? (m_OnValueChanged = new OnChangeEvent()); }
			set { m_OnValueChanged = value; }
		}

		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit ?? (m_OnEndEdit = new SubmitEvent()); }
			set { m_OnEndEdit = value; }
		}

		public SubmitEvent onSubmit
		{
			get { return m_OnSubmit ?? (m_OnSubmit = new SubmitEvent()); }
			set { m_OnSubmit = value; }
		}

		/// <summary>
		/// Text set from code here only loses null characters and is cut to the character limit.
		/// TextMesh Pro's own field also applies its content type and line type settings, which
		/// this stub does not have.
		/// </summary>
		private void SetText(string value, bool sendCallback)
		{
			if (value == null)
				value = string.Empty;
			value = value.Replace("\0", string.Empty);
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
				value = value.Substring(0, m_CharacterLimit);
			if (m_Text == value)
				return;
			m_Text = value;
			UpdateLabel();
			if (sendCallback)
				onValueChanged.Invoke(m_Text);
		}

		private void UpdateLabel()
		{
			if (m_TextComponent != null)
				m_TextComponent.text = m_Text;
			if (m_Placeholder != null)
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Text == null)
				m_Text = string.Empty;
			UpdateLabel();
		}
	}
}
