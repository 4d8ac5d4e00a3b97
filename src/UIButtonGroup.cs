using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Landetor
{
	/// <summary>
	/// Radio group over the UIButtons on its child objects (tabs, page markers, controller tabs),
	/// in child order: at most one is Selected. However a button gets selected (clicked, Select,
	/// Cycle, or its Selected set in code) the others are cleared and OnSelected reports it, which
	/// is what tab pages listen to. Buttons made under the group later belong to it as well.
	/// </summary>
	public class UIButtonGroup : MonoBehaviour
	{
		[SerializeField]
		private UnityEvent<UIButton> m_onSelected = new UnityEvent<UIButton>();

		private bool mChanging;

		public UnityEvent<UIButton> OnSelected { get { return m_onSelected ?? (m_onSelected = new UnityEvent<UIButton>()); } }

		/// <summary>
		/// The buttons on the group's children in child order, inactive ones included.
		/// </summary>
		public IEnumerable<UIButton> Buttons { get { return GetButtons(); } }

		public UIButton SelectedButton
		{
			get { return GetButtons().Find(element => element.Selected); }
		}

		/// <summary>
		/// Selects the button at index in Buttons; an index out of range changes nothing.
		/// </summary>
		public void Select(int index)
		{
			List<UIButton> buttons = GetButtons();
			if (index >= 0 && index < buttons.Count)
			{
				buttons[index].Selected = true;
			}
		}

		/// <summary>
		/// Moves the selection by direction among the buttons that are switched on, wrapping at
		/// both ends. With none selected, 1 goes to the first and -1 to the last.
		/// </summary>
		public void Cycle(int direction)
		{
			List<UIButton> buttons = GetButtons();
			buttons.RemoveAll(element => !element.gameObject.activeSelf);
			if (buttons.Count == 0)
			{
				return;
			}

			int index = buttons.FindIndex(element => element.Selected);
			if (index < 0)
			{
				index = direction >= 0 ? 0 : buttons.Count - 1;
			}
			else
			{
				index = ((index + direction) % buttons.Count + buttons.Count) % buttons.Count;
			}
			buttons[index].Selected = true;
		}

		public void DeselectAll()
		{
			foreach (UIButton button in GetButtons())
			{
				if (button.Selected)
				{
					button.Selected = false;
				}
			}
		}

		/// <summary>
		/// Called by a button of this group whenever its Selected is assigned.
		/// </summary>
		internal void OnButtonSelectedChanged(UIButton button, bool selected)
		{
			if (!selected || mChanging)
			{
				return;
			}

			mChanging = true;
			try
			{
				foreach (UIButton other in GetButtons())
				{
					if (other != button && other.Selected)
					{
						other.Selected = false;
					}
				}
			}
			finally
			{
				mChanging = false;
			}

			OnSelected.Invoke(button);
		}

		/// <summary>
		/// The group a button on t belongs to: the one on t's parent, if any.
		/// </summary>
		internal static UIButtonGroup Of(Transform t)
		{
			return t.parent != null ? t.parent.GetComponent<UIButtonGroup>() : null;
		}

		private List<UIButton> GetButtons()
		{
			List<UIButton> buttons = new List<UIButton>();
			for (int i = 0; i < transform.childCount; ++i)
			{
				UIButton button = transform.GetChild(i).GetComponent<UIButton>();
				if (button != null)
				{
					buttons.Add(button);
				}
			}
			return buttons;
		}
	}
}
