// Stand-in for UnityEngine.EventSystems' EventTrigger: a component whose entries forward the UI events it receives to their callbacks (the pointer click only).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType
	{
		PointerClick = 4
	}

	/// <summary>
	/// Each entry whose eventID matches the event received invokes its callback with the event's
	/// data, in entry order.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerClickHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] private List<Entry> m_Delegates;

		private void Execute(EventTriggerType id, BaseEventData eventData)
		{
			if (m_Delegates == null)
				return;
			foreach (Entry entry in m_Delegates)
			{
				if (entry.eventID == id && entry.callback != null)
					entry.callback.Invoke(eventData);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			Execute(EventTriggerType.PointerClick, eventData);
		}
	}
}
