using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Landetor
{
	/// <summary>
	/// A button that shows the selected option and, when clicked, opens a DropdownPopup with this
	/// dropdown as its data; the popup sets SelectedIndex, which reports through OnValueChanged.
	/// </summary>
	public class UIDropdown : UIButton
	{
		/// <summary>
		/// One entry: locID when valid, otherwise text.
		/// </summary>
		[Serializable]
		public class Option
		{
			public string text;

			public LocID locID = Localizer.InvalidLocID;
		}

		[SerializeField]
		private Popup m_popupPrefab;

		[SerializeField]
		private LocalizedText m_label;

		/// <summary>
		/// Height of the opened list.
		/// </summary>
		[SerializeField]
		private float m_height = 300f;

		[SerializeField]
		private UnityEvent<int> m_onValueChanged = new UnityEvent<int>();

		private List<Option> mOptions = new List<Option>();
		private int mSelectedIndex = -1;
		private RectTransform mRectTransform;

		public List<Option> Options
		{
			get { return mOptions; }
			set
			{
				mOptions = value ?? new List<Option>();
				ShowSelection();
			}
		}

		/// <summary>
		/// OnValueChanged runs only when the index really changes.
		/// </summary>
		public int SelectedIndex
		{
			get { return mSelectedIndex; }
			set
			{
				if (mSelectedIndex == value)
				{
					return;
				}
				mSelectedIndex = value;
				ShowSelection();
				OnValueChanged.Invoke(value);
			}
		}

		public UnityEvent<int> OnValueChanged { get { return m_onValueChanged ?? (m_onValueChanged = new UnityEvent<int>()); } }

		public RectTransform RectTransform { get { return mRectTransform ?? (mRectTransform = GetComponent<RectTransform>()); } }

		public float Height { get { return m_height; } }

		public override void DoClick()
		{
			base.DoClick();

			if (m_popupPrefab != null && mOptions.Count > 0)
			{
				// The list belongs to whoever owns the popup this dropdown sits in.
				Popup parent = GetComponentInParent<Popup>();
				Entity owner = parent != null ? parent.Owner : null;
				Game.Instance.PopupManager.CreatePopup(m_popupPrefab, this, owner, transform.position);
			}
		}

		private void ShowSelection()
		{
			if (m_label == null)
			{
				return;
			}

			if (mSelectedIndex < 0 || mSelectedIndex >= mOptions.Count)
			{
				m_label.Text = string.Empty;
				return;
			}

			Option option = mOptions[mSelectedIndex];
			if (option.locID != Localizer.InvalidLocID)
			{
				m_label.LocID = option.locID;
			}
			else
			{
				m_label.Text = option.text;
			}
		}
	}
}
