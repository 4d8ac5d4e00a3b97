using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// A control FocusManager can move focus to. Its event bindings run when it gains focus
	/// (Select), loses it (Deselect) or when FocusManager fires an event on it, such as Click.
	/// </summary>
	public class UIComponent : MonoBehaviour
	{
		[SerializeField]
		private bool m_focusable = true;

		[SerializeField]
		private List<EventBinding> m_bindings = new List<EventBinding>();

		public bool focusable { get { return m_focusable && isActiveAndEnabled; } }

		public void Focus()
		{
			FireEvent(EventBinding.EventType.Select, new EventData(this, transform.position));
		}

		public void Blur()
		{
			FireEvent(EventBinding.EventType.Deselect, new EventData(this, transform.position));
		}

		/// <summary>
		/// Runs every binding of that type, in the order they are listed.
		/// </summary>
		public void FireEvent(EventBinding.EventType type, EventData eventData)
		{
			if (m_bindings == null)
			{
				return;
			}

			foreach (EventBinding binding in m_bindings)
			{
				if (binding != null && binding.type == type)
				{
					binding.Fire(eventData);
				}
			}
		}
	}
}
