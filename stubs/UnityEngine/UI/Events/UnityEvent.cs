// Stand-in for UnityEngine.Events' UnityEvent family: serialized (persistent) calls and runtime listeners, invoked in that order.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	/// <summary>
	/// A call set up in a prefab: a public method, by name, on a target object (a component or a
	/// GameObject) of the same tree. The target is a serialized reference, so the loader resolves it
	/// and Instantiate points it at the clone. The method is found on first use: one whose
	/// parameters the event's arguments fill, else one with no parameters, else one with a single
	/// parameter, which gets its default (no argument set).
	/// </summary>
	[Serializable]
	internal class PersistentCall
	{
		[SerializeField] private Object m_Target;
		[SerializeField] private string m_MethodName;

		[NonSerialized] private MethodInfo mMethod;
		[NonSerialized] private object mMethodTarget;
		[NonSerialized] private bool mDynamic;

		internal void Invoke(object[] args)
		{
			if (m_Target == null || string.IsNullOrEmpty(m_MethodName))
				return;
			if (mMethod == null || !ReferenceEquals(mMethodTarget, m_Target))
			{
				mMethodTarget = m_Target;
				mMethod = Find(m_Target.GetType(), args);
				if (mMethod == null)
				{
					Debug.LogError("UnityEvent: " + m_Target.GetType().Name + " has no method " + m_MethodName + " for a persistent call.");
					return;
				}
			}
			ParameterInfo[] parameters = mMethod.GetParameters();
			object[] callArgs = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; ++i)
			{
				Type type = parameters[i].ParameterType;
				callArgs[i] = mDynamic ? args[i] : (type.IsValueType ? Activator.CreateInstance(type) : null);
			}
			mMethod.Invoke(m_Target, callArgs);
		}

		MethodInfo Find(Type type, object[] args)
		{
			MethodInfo none = null;
			MethodInfo single = null;
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				if (method.Name != m_MethodName)
					continue;
				ParameterInfo[] parameters = method.GetParameters();
				mDynamic = parameters.Length == args.Length && Fits(parameters, args);
				if (mDynamic)
					return method;
				if (parameters.Length == 0)
					none = method;
				else if (parameters.Length == 1)
					single = method;
			}
			return none ?? single;
		}

		static bool Fits(ParameterInfo[] parameters, object[] args)
		{
			for (int i = 0; i < parameters.Length; ++i)
			{
				if (args[i] != null ? !parameters[i].ParameterType.IsInstanceOfType(args[i]) : parameters[i].ParameterType.IsValueType)
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Holds the persistent calls a prefab sets and the runtime listeners of an event. Listeners
	/// added in code are not serialized, so a cloned object starts with none, as in the engine.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] private List<Delegate> mListeners;

		/// <summary>
		/// Runs the persistent calls with the event's arguments; the runtime listeners follow.
		/// </summary>
		protected void InvokePersistent(params object[] args)
		{
			if (m_PersistentCalls == null)
				return;
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
				call.Invoke(args);
		}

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
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }

		public void Invoke()
		{
			InvokePersistent();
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
			InvokePersistent(arg0);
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
			InvokePersistent(arg0, arg1);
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
			InvokePersistent(arg0, arg1, arg2);
			foreach (Delegate call in GetCalls())
				((UnityAction<T0, T1, T2>)call)(arg0, arg1, arg2);
		}
	}
}
