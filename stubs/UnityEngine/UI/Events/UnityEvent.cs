// Stand-in for UnityEngine.Events' UnityEvent family: runtime listener lists invoked in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// Holds the runtime listeners of an event. Listeners added in code are not serialized, so a
	/// cloned object starts with none, as in the engine.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] private List<Delegate> mListeners;

		private List<Delegate> Listeners
		{
			get { return mListeners ?? (mListeners = new List<Delegate>()); }
		}

		protected void AddCall(Delegate call)
		{
			if (call == null)
				return;
			Listeners.Add(call);
		}

		protected void RemoveCall(Delegate call)
		{
			if (call == null || mListeners == null)
				return;
			// Every registration of an equal delegate goes, as the engine does.
			mListeners.RemoveAll(d => d.Equals(call));
		}

		/// <summary>
		/// A copy of the listeners, so listeners added or removed while the event runs take effect
		/// from the next Invoke.
		/// </summary>
		protected Delegate[] GetCalls()
		{
			return mListeners == null || mListeners.Count == 0 ? Array.Empty<Delegate>() : mListeners.ToArray();
		}

		public void RemoveAllListeners()
		{
			if (mListeners != null)
				mListeners.Clear();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }

		public void Invoke()
		{
			foreach (Delegate call in GetCalls())
				((UnityAction)call)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in GetCalls())
				((UnityAction<T0>)call)(arg0);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate call in GetCalls())
				((UnityAction<T0, T1>)call)(arg0, arg1);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			foreach (Delegate call in GetCalls())
				((UnityAction<T0, T1, T2>)call)(arg0, arg1, arg2);
		}
	}
}
