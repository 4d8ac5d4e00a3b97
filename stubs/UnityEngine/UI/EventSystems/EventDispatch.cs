// Stand-in helper for the UnityEngine.EventSystems event routing: sends one UI event to the handlers on a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Every component on the object that implements the handler interface and is enabled on an
	/// active object gets the event, in component order.
	/// </summary>
	internal static class EventDispatch
	{
		public static bool Execute<T>(GameObject target, BaseEventData eventData, Action<T, BaseEventData> functor) where T : class, IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy)
				return false;

			List<T> handlers = new List<T>();
			foreach (Component component in target.GetComponents<Component>())
			{
				T handler = component as T;
				if (handler == null)
					continue;
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled)
					continue;
				handlers.Add(handler);
			}

			foreach (T handler in handlers)
			{
				try
				{
					functor(handler, eventData);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return handlers.Count > 0;
		}
	}
}
