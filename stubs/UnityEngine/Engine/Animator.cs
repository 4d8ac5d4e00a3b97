// Stand-in for UnityEngine's Animator: parameters, triggers and a small state machine driven by its controller's states and transitions; no clip is sampled and nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	[Serializable]
	public class AnimatorControllerParameter
	{
		[SerializeField] internal string m_Name = "";
		[SerializeField] internal AnimatorControllerParameterType m_Type = AnimatorControllerParameterType.Float;
		[SerializeField] internal float m_DefaultFloat;
		[SerializeField] internal int m_DefaultInt;
		[SerializeField] internal bool m_DefaultBool;

		public string name { get { return m_Name; } set { m_Name = value; } }
		public int nameHash { get { return Animator.StringToHash(m_Name); } }
		public AnimatorControllerParameterType type { get { return m_Type; } set { m_Type = value; } }
		public float defaultFloat { get { return m_DefaultFloat; } set { m_DefaultFloat = value; } }
		public int defaultInt { get { return m_DefaultInt; } set { m_DefaultInt = value; } }
		public bool defaultBool { get { return m_DefaultBool; } set { m_DefaultBool = value; } }
	}

	/// <summary>What an Animator reports about the state it is in.</summary>
	public struct AnimatorStateInfo
	{
		internal int mFullPathHash;
		internal int mShortNameHash;
		internal float mNormalizedTime;
		internal float mLength;
		internal float mSpeed;
		internal bool mLoop;
		internal int mTagHash;

		public int nameHash { get { return mFullPathHash; } }
		public float normalizedTime { get { return mNormalizedTime; } }
		public float length { get { return mLength; } }
		public float speed { get { return mSpeed; } }
		public bool loop { get { return mLoop; } }

	}

	/// <summary>Scripts on animator states; the Animator calls them as it enters, stays in and leaves states.</summary>
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	/// <summary>
	/// Keeps parameter values and, when it has a controller with states, moves between them as
	/// the controller's transitions say, calling the states' StateMachineBehaviours. Time moves
	/// it on as Unity's animation update would: each call first catches up with the game time
	/// passed while the animator was active and enabled; Update(deltaTime) adds time on top.
	/// </summary>
	public class Animator : Behaviour
	{
		[SerializeField] private RuntimeAnimatorController m_Controller;
		[SerializeField] private float m_Speed = 1f;
		[SerializeField] private AnimatorUpdateMode m_UpdateMode = AnimatorUpdateMode.Normal;
		[SerializeField] private bool m_KeepAnimatorControllerStateOnDisable;
		[SerializeField] private bool m_ApplyRootMotion;

		readonly Dictionary<int, float> mFloats = new Dictionary<int, float>();
		readonly Dictionary<int, int> mInts = new Dictionary<int, int>();
		readonly Dictionary<int, bool> mBools = new Dictionary<int, bool>();
		readonly HashSet<int> mTriggers = new HashSet<int>();
		readonly Dictionary<int, AnimatorControllerParameter> mAdHoc = new Dictionary<int, AnimatorControllerParameter>();
		RuntimeAnimatorController.State mState;
		float mStateTime;
		bool mInitialized;
		bool mClockStarted;
		float mLastClock;

		/// <summary>Unity's parameter and state name hash (CRC-32 of the name).</summary>
		public static int StringToHash(string name)
		{
			if (name == null) name = "";
			uint crc = 0xFFFFFFFFu;
			foreach (char ch in name)
			{
				crc ^= (byte)ch;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				m_Controller = value;
				Rebind();
			}
		}

		public float speed { get { return m_Speed; } set { m_Speed = value; } }

		/// <summary>The controller's parameters, then any parameter set that the controller does not declare.</summary>
		public AnimatorControllerParameter[] parameters
		{
			get
			{
				List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
				HashSet<int> seen = new HashSet<int>();
				if (m_Controller != null)
				{
					foreach (AnimatorControllerParameter p in m_Controller.Parameters)
					{
						if (p != null && seen.Add(p.nameHash)) list.Add(p);
					}
				}
				foreach (var pair in mAdHoc)
				{
					if (seen.Add(pair.Key)) list.Add(pair.Value);
				}
				return list.ToArray();
			}
		}

		void EnsureInitialized()
		{
			if (!mInitialized) Rebind();
			CatchUp();
		}

		float Clock { get { return m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time; } }

		/// <summary>Steps by the time passed since the last call, if the animator was running meanwhile.</summary>
		void CatchUp()
		{
			float now = Clock;
			if (!mClockStarted)
			{
				mClockStarted = true;
				mLastClock = now;
				return;
			}
			float dt = now - mLastClock;
			mLastClock = now;
			if (dt > 0f && isActiveAndEnabled) Step(dt);
		}

		/// <summary>
		/// Keeps a parameter the controller does not declare, so later sets store a value and the
		/// parameters list shows it. Unity instead warns that the parameter does not exist and
		/// ignores the set.
		/// </summary>
		void Note(string name, AnimatorControllerParameterType type)
		{
			int id = StringToHash(name);
			if (m_Controller != null && m_Controller.FindParameter(id) != null) return;
			if (!mAdHoc.ContainsKey(id))
			{
				AnimatorControllerParameter p = new AnimatorControllerParameter();
				p.name = name;
				p.type = type;
				mAdHoc[id] = p;
			}
		}

		public void SetFloat(string name, float value) { Note(name, AnimatorControllerParameterType.Float); SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { EnsureInitialized(); mFloats[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { EnsureInitialized(); float v; return mFloats.TryGetValue(id, out v) ? v : 0f; }

		public void SetInteger(string name, int value) { Note(name, AnimatorControllerParameterType.Int); SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { EnsureInitialized(); mInts[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { EnsureInitialized(); int v; return mInts.TryGetValue(id, out v) ? v : 0; }

		public void SetBool(string name, bool value) { Note(name, AnimatorControllerParameterType.Bool); SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { EnsureInitialized(); mBools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { EnsureInitialized(); bool v; return mBools.TryGetValue(id, out v) ? v : mTriggers.Contains(id); }

		public void SetTrigger(string name) { Note(name, AnimatorControllerParameterType.Trigger); SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { EnsureInitialized(); mTriggers.Add(id); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { mTriggers.Remove(id); }

		/// <summary>Parameters back to their defaults, triggers cleared, the controller's default state entered.</summary>
		public void Rebind()
		{
			mFloats.Clear();
			mInts.Clear();
			mBools.Clear();
			mTriggers.Clear();
			mState = null;
			mStateTime = 0f;
			mInitialized = true;
			if (m_Controller == null) return;
			foreach (AnimatorControllerParameter p in m_Controller.Parameters)
			{
				if (p == null) continue;
				int id = p.nameHash;
				switch (p.type)
				{
					case AnimatorControllerParameterType.Float: mFloats[id] = p.defaultFloat; break;
					case AnimatorControllerParameterType.Int: mInts[id] = p.defaultInt; break;
					case AnimatorControllerParameterType.Bool: mBools[id] = p.defaultBool; break;
				}
			}
			Enter(m_Controller.DefaultState);
		}

		public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }

		/// <summary>Leaves the current state and enters the named one at once.</summary>
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			// The layer argument is ignored because this controller has a single layer. In Unity
			// the argument picks which layer plays the state.
			EnsureInitialized();
			if (m_Controller == null) return;
			RuntimeAnimatorController.State state = m_Controller.FindState(stateNameHash);
			if (state == null)
			{
				Debug.LogWarning("Animator.Play: state could not be found");
				return;
			}
			ChangeState(state);
			if (!float.IsNegativeInfinity(normalizedTime) && normalizedTime > 0f) mStateTime = normalizedTime * state.Length;
		}

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			T[] all = GetBehaviours<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			List<T> list = new List<T>();
			if (m_Controller != null)
			{
				// Returns the controller's own behaviour objects, which every animator using this
				// controller shares. Unity gives each animator its own copies.
				foreach (RuntimeAnimatorController.State state in m_Controller.States)
				{
					foreach (StateMachineBehaviour b in state.Behaviours)
					{
						if (b is T t && !list.Contains(t)) list.Add(t);
					}
				}
			}
			return list.ToArray();
		}

		AnimatorStateInfo Info(RuntimeAnimatorController.State state, float time)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			if (state == null) return info;
			int hash = StringToHash(state.Name);
			info.mShortNameHash = hash;
			info.mFullPathHash = StringToHash("Base Layer." + state.Name);
			info.mLength = state.Length;
			info.mNormalizedTime = state.Length > 0f ? time / state.Length : 0f;
			info.mSpeed = m_Speed;
			info.mLoop = state.Loop;
			info.mTagHash = StringToHash(state.Tag ?? "");
			return info;
		}

		void Enter(RuntimeAnimatorController.State state)
		{
			mState = state;
			mStateTime = 0f;
			if (state == null) return;
			AnimatorStateInfo info = Info(state, 0f);
			// The layerIndex passed to the callbacks is always 0. Unity passes the layer that
			// holds the state.
			foreach (StateMachineBehaviour b in state.Behaviours) Call(() => b.OnStateEnter(this, info, 0));
		}

		void ChangeState(RuntimeAnimatorController.State next)
		{
			RuntimeAnimatorController.State previous = mState;
			if (previous != null)
			{
				AnimatorStateInfo info = Info(previous, mStateTime);
				foreach (StateMachineBehaviour b in previous.Behaviours) Call(() => b.OnStateExit(this, info, 0));
			}
			Enter(next);
		}

		static void Call(System.Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		/// <summary>Advances the current state by deltaTime (times speed) and takes at most one transition.</summary>
		public void Update(float deltaTime)
		{
			EnsureInitialized();
			Step(deltaTime);
		}

		void Step(float deltaTime)
		{
			if (m_Controller == null || mState == null) return;
			mStateTime += deltaTime * m_Speed;
			float normalized = mState.Length > 0f ? mStateTime / mState.Length : 1f;
			RuntimeAnimatorController.Transition taken = null;
			foreach (RuntimeAnimatorController.Transition t in m_Controller.AnyStateTransitions)
			{
				if (t != null && Passes(t, normalized)) { taken = t; break; }
			}
			if (taken == null)
			{
				foreach (RuntimeAnimatorController.Transition t in mState.Transitions)
				{
					if (t != null && Passes(t, normalized)) { taken = t; break; }
				}
			}
			if (taken != null)
			{
				foreach (RuntimeAnimatorController.Condition c in taken.Conditions)
				{
					int id = StringToHash(c.Parameter);
					if (mTriggers.Contains(id)) mTriggers.Remove(id);
				}
				// The switch is instant: exit and enter callbacks run at once and nothing is
				// blended. In Unity, a transition with a duration crossfades between the two
				// states.
				RuntimeAnimatorController.State next = m_Controller.FindState(StringToHash(taken.Destination));
				if (next != null) ChangeState(next);
				return;
			}
			AnimatorStateInfo info = Info(mState, mStateTime);
			foreach (StateMachineBehaviour b in mState.Behaviours) Call(() => b.OnStateUpdate(this, info, 0));
		}

		bool Passes(RuntimeAnimatorController.Transition t, float normalized)
		{
			if (t.HasExitTime && normalized < t.ExitTime) return false;
			if (!t.HasExitTime && t.Conditions.Count == 0) return false;
			foreach (RuntimeAnimatorController.Condition c in t.Conditions)
			{
				int id = StringToHash(c.Parameter);
				switch (c.Mode)
				{
					case RuntimeAnimatorController.ConditionMode.If:
						if (!(mTriggers.Contains(id) || (mBools.TryGetValue(id, out bool b) && b))) return false;
						break;
					case RuntimeAnimatorController.ConditionMode.IfNot:
						if (mTriggers.Contains(id) || (mBools.TryGetValue(id, out bool nb) && nb)) return false;
						break;
					case RuntimeAnimatorController.ConditionMode.Greater:
						if (!(Number(id) > c.Threshold)) return false;
						break;
					case RuntimeAnimatorController.ConditionMode.Less:
						if (!(Number(id) < c.Threshold)) return false;
						break;
					case RuntimeAnimatorController.ConditionMode.Equals:
						if (Number(id) != c.Threshold) return false;
						break;
					case RuntimeAnimatorController.ConditionMode.NotEqual:
						if (Number(id) == c.Threshold) return false;
						break;
				}
			}
			return true;
		}

		float Number(int id)
		{
			if (mInts.TryGetValue(id, out int i)) return i;
			if (mFloats.TryGetValue(id, out float f)) return f;
			return 0f;
		}
	}

	/// <summary>
	/// An animator controller asset: its parameters, and states with lengths, transitions and
	/// StateMachineBehaviours (single layer). The State/Transition/Condition classes are how an
	/// asset or a test describes the graph.
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		[SerializeField] private List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
		[SerializeField] private List<State> m_States = new List<State>();
		[SerializeField] private List<Transition> m_AnyStateTransitions = new List<Transition>();
		[SerializeField] private string m_DefaultState = "";

		public enum ConditionMode
		{
			If = 1,
			IfNot = 2,
			Greater = 3,
			Less = 4,
			Equals = 6,
			NotEqual = 7
		}

		[Serializable]
		public class Condition
		{
			[SerializeField] private string m_Parameter = "";
			[SerializeField] private ConditionMode m_Mode = ConditionMode.If;
			[SerializeField] private float m_Threshold;

			public string Parameter { get { return m_Parameter; } set { m_Parameter = value; } }
			public ConditionMode Mode { get { return m_Mode; } set { m_Mode = value; } }
			public float Threshold { get { return m_Threshold; } set { m_Threshold = value; } }
		}

		[Serializable]
		public class Transition
		{
			[SerializeField] private string m_Destination = "";
			[SerializeField] private bool m_HasExitTime;
			[SerializeField] private float m_ExitTime = 1f;
			[SerializeField] private List<Condition> m_Conditions = new List<Condition>();

			public string Destination { get { return m_Destination; } set { m_Destination = value; } }
			public bool HasExitTime { get { return m_HasExitTime; } set { m_HasExitTime = value; } }
			/// <summary>Normalized time of the source state after which the transition may go.</summary>
			public float ExitTime { get { return m_ExitTime; } set { m_ExitTime = value; } }
			public List<Condition> Conditions { get { return m_Conditions; } }
		}

		[Serializable]
		public class State
		{
			[SerializeField] private string m_Name = "";
			[SerializeField] private string m_Tag = "";
			[SerializeField] private float m_Length = 1f;
			[SerializeField] private bool m_Loop;
			[SerializeField] private List<Transition> m_Transitions = new List<Transition>();
			[SerializeField] private List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();

			public string Name { get { return m_Name; } set { m_Name = value; } }
			public string Tag { get { return m_Tag; } set { m_Tag = value; } }
			/// <summary>Seconds the state's clip lasts.</summary>
			public float Length { get { return m_Length; } set { m_Length = value; } }
			public bool Loop { get { return m_Loop; } set { m_Loop = value; } }
			public List<Transition> Transitions { get { return m_Transitions; } }
			public List<StateMachineBehaviour> Behaviours { get { return m_Behaviours; } }
		}

		public RuntimeAnimatorController() { name = ""; }

		public List<AnimatorControllerParameter> Parameters { get { return m_Parameters; } }
		public List<State> States { get { return m_States; } }
		public List<Transition> AnyStateTransitions { get { return m_AnyStateTransitions; } }

		internal State DefaultState
		{
			get
			{
				if (!string.IsNullOrEmpty(m_DefaultState))
				{
					State named = FindState(Animator.StringToHash(m_DefaultState));
					if (named != null) return named;
				}
				return m_States.Count > 0 ? m_States[0] : null;
			}
		}

		internal State FindState(int hash)
		{
			foreach (State s in m_States)
			{
				if (s == null) continue;
				if (Animator.StringToHash(s.Name) == hash || Animator.StringToHash("Base Layer." + s.Name) == hash) return s;
			}
			return null;
		}

		internal AnimatorControllerParameter FindParameter(int hash)
		{
			foreach (AnimatorControllerParameter p in m_Parameters)
			{
				if (p != null && p.nameHash == hash) return p;
			}
			return null;
		}
	}
}
