// Stand-in for Behavior Designer's Behavior/BehaviorTree components, ExternalBehavior(Tree) assets and BehaviorSource.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
	/// <summary>
	/// The tree description: its name, its root task and the variables it declares. They are set in
	/// code or read from a tree asset, where each task and variable names its class with "$type".
	/// </summary>
	/// <example>
	/// Build a tree on an ExternalBehaviorTree and give it to any number of Behaviors; each one runs
	/// its own copy of the tasks:
	/// <code>
	/// var tree = ScriptableObject.CreateInstance&lt;ExternalBehaviorTree&gt;();
	/// tree.BehaviorSource.behaviorName = "Patrol";
	/// var target = new SharedEntity();
	/// tree.BehaviorSource.SetVariable("Target", target);          // declares a tree variable
	/// tree.BehaviorSource.RootTask = new Sequence
	/// {
	///     new Wait(1f, 1f, false),
	///     new GetOwner().With("m_target", target).Ref("m_output", "Owner"),   // TaskBuilder helpers
	///     new RepeatFor { new SomeAction() }.With("m_duration", 2f),
	/// };
	/// var bt = gameObject.AddComponent&lt;BehaviorTree&gt;();
	/// bt.StartWhenEnabled = false;
	/// bt.ExternalBehavior = tree;
	/// bt.EnableBehavior();
	/// BehaviorManager.instance.Tick(bt);                           // one pass of the tree
	/// </code>
	/// Variables: a variable with a Name is shared by name. Putting the instance declared with
	/// SetVariable into a task field (or any variable with that Name, or TaskBuilder.Ref) binds the
	/// field to the Behavior's own copy of that variable; variables with IsGlobal bind to
	/// GlobalVariables; unnamed ones are copied per Behavior (one instance used in two fields stays
	/// one instance in the copy). A task field left null becomes a placeholder with IsNone = true.
	/// A tree can also be put on a Behavior itself with GetBehaviorSource().RootTask, but only an
	/// ExternalBehavior reference survives Instantiate, so prefabs should use one. In a JSON asset
	/// the tree asset holds "mBehaviorSource": { "behaviorName": "...", "variables": [{ "$type":
	/// "SharedEntity", "name": "Self", "isShared": true }], "rootTask": { "$type": "Sequence",
	/// "children": [...], "m_target": { "$type": "SharedEntity", "name": "Self", "isShared": true } } },
	/// and the Behavior component startWhenEnabled, pauseWhenDisabled, restartWhenComplete, resetValuesOnRestart,
	/// externalBehavior ("@path") on the Behavior component.
	/// </example>
	[System.Serializable]
	public class BehaviorSource
	{
		public string behaviorName = "Behavior";

		[SerializeReference] Task mRootTask;
		[SerializeReference] List<SharedVariable> mVariables;

		public BehaviorSource()
		{
		}

		public BehaviorSource(string name, Task rootTask)
		{
			behaviorName = name;
			mRootTask = rootTask;
		}

		public Task RootTask
		{
			get { return mRootTask; }
			set { mRootTask = value; }
		}

		public List<SharedVariable> Variables
		{
			get { return mVariables ?? (mVariables = new List<SharedVariable>()); }
		}

		public SharedVariable GetVariable(string name)
		{
			return Variables.Find(v => v.Name == name);
		}

		/// <summary>Declares (or replaces) the variable under that name and marks it shared.</summary>
		public void SetVariable(string name, SharedVariable variable)
		{
			variable.Name = name;
			variable.IsShared = true;
			int index = Variables.FindIndex(v => v.Name == name);
			if (index >= 0)
			{
				Variables[index] = variable;
			}
			else
			{
				Variables.Add(variable);
			}
		}
	}

	public abstract class ExternalBehavior : ScriptableObject
	{
		[SerializeField] BehaviorSource mBehaviorSource = new BehaviorSource();

		public BehaviorSource BehaviorSource
		{
			get { return mBehaviorSource ?? (mBehaviorSource = new BehaviorSource()); }
			set { mBehaviorSource = value; }
		}
	}

	public class ExternalBehaviorTree : ExternalBehavior
	{
	}

	/// <summary>
	/// A component that runs one tree through BehaviorManager. Unity's Start enables it when
	/// StartWhenEnabled is set; OnDisable pauses it (PauseWhenDisabled) or stops it; OnEnable
	/// resumes a paused tree or, after Start, restarts one with StartWhenEnabled.
	/// </summary>
	public abstract class Behavior : MonoBehaviour
	{
		public delegate void BehaviorHandler(Behavior behavior);

		public event BehaviorHandler OnBehaviorStart;
		public event BehaviorHandler OnBehaviorEnd;

		[SerializeField] bool startWhenEnabled = true;
		[SerializeField] bool pauseWhenDisabled;
		[SerializeField] bool restartWhenComplete;
		[SerializeField] bool resetValuesOnRestart;
		[SerializeField] ExternalBehavior externalBehavior;
		[SerializeField] BehaviorSource behaviorSource = new BehaviorSource();

		// Bound tree and run state, kept by BehaviorManager.
		internal bool mBound;
		internal Task mRoot;
		internal List<Task> mTasks = new List<Task>();
		internal List<SharedVariable> mVariables = new List<SharedVariable>();
		internal List<object> mInitialValues = new List<object>();
		internal bool mTreeEnabled;
		internal bool mPaused;
		internal bool mPendingRestart;
		internal bool mTicking;
		internal int mGeneration;
		internal int mTickCount;
		internal TaskStatus mExecutionStatus = TaskStatus.Inactive;
		bool mStartCalled;

		public bool StartWhenEnabled
		{
			get { return startWhenEnabled; }
			set { startWhenEnabled = value; }
		}

		public bool PauseWhenDisabled
		{
			get { return pauseWhenDisabled; }
			set { pauseWhenDisabled = value; }
		}

		public bool RestartWhenComplete
		{
			get { return restartWhenComplete; }
			set { restartWhenComplete = value; }
		}

		public bool ResetValuesOnRestart
		{
			get { return resetValuesOnRestart; }
			set { resetValuesOnRestart = value; }
		}

		public string BehaviorName
		{
			get { return GetBehaviorSource().behaviorName; }
			set { GetBehaviorSource().behaviorName = value; }
		}

		/// <summary>Running while the tree runs; the root's result after it ends; Inactive when stopped.</summary>
		public TaskStatus ExecutionStatus { get { return mExecutionStatus; } }

		/// <summary>
		/// The tree this Behavior runs a copy of. Assigning drops the current copy (stopping it if it
		/// runs) and, if the Behavior was enabled, starts the new tree.
		/// </summary>
		public ExternalBehavior ExternalBehavior
		{
			get { return externalBehavior; }
			set
			{
				bool wasEnabled = mTreeEnabled;
				if (wasEnabled)
				{
					BehaviorManager.instance.DisableBehavior(this);
				}

				Unbind();
				externalBehavior = value;

				if (wasEnabled)
				{
					EnableBehavior();
				}
			}
		}

		/// <summary>The Behavior's own tree description (used when no ExternalBehavior is set).</summary>
		public BehaviorSource GetBehaviorSource()
		{
			return behaviorSource ?? (behaviorSource = new BehaviorSource());
		}

		public void EnableBehavior()
		{
			BehaviorManager.instance.EnableBehavior(this);
		}

		public void DisableBehavior()
		{
			BehaviorManager.instance.DisableBehavior(this, false);
		}

		public void DisableBehavior(bool pause)
		{
			BehaviorManager.instance.DisableBehavior(this, pause);
		}

		/// <summary>This Behavior's variable of that name, or null when the tree declares none.</summary>
		public SharedVariable GetVariable(string name)
		{
			Bind();
			return mVariables.Find(v => v.Name == name);
		}

		/// <summary>
		/// Copies the value of the given variable into the Behavior's variable of that name (so the
		/// tasks bound to it see it); a name the tree does not declare is added as a new variable.
		/// </summary>
		public void SetVariable(string name, SharedVariable item)
		{
			Bind();
			SharedVariable existing = mVariables.Find(v => v.Name == name);
			if (existing == null)
			{
				item.Name = name;
				item.IsShared = true;
				mVariables.Add(item);
			}
			else if (existing != item)
			{
				existing.SetValue(item != null ? item.GetValue() : null);
			}
		}

		public void SetVariableValue(string name, object value)
		{
			SharedVariable existing = GetVariable(name);
			if (existing != null)
			{
				existing.SetValue(value);
			}
			else
			{
				Debug.LogWarning(string.Format("Behavior '{0}' has no variable named '{1}'", BehaviorName, name));
			}
		}

		internal void Bind()
		{
			if (!mBound)
			{
				mBound = true;
				TreeBinder.Bind(this, externalBehavior != null ? externalBehavior.BehaviorSource : GetBehaviorSource());
			}
		}

		void Unbind()
		{
			mBound = false;
			mRoot = null;
			mTasks.Clear();
			mVariables.Clear();
			mInitialValues.Clear();
		}

		internal void RaiseStart()
		{
			OnBehaviorStart?.Invoke(this);
		}

		internal void RaiseEnd()
		{
			OnBehaviorEnd?.Invoke(this);
		}

		// Unity messages.

		void Start()
		{
			mStartCalled = true;
			if (startWhenEnabled)
			{
				EnableBehavior();
			}
		}

		void OnEnable()
		{
			if (mPaused)
			{
				EnableBehavior();
			}
			else if (mStartCalled && startWhenEnabled)
			{
				EnableBehavior();
			}
		}

		void OnDisable()
		{
			if (mTreeEnabled)
			{
				BehaviorManager.instance.DisableBehavior(this, pauseWhenDisabled);
			}
		}

		public void OnDestroy()
		{
			if (mTreeEnabled)
			{
				BehaviorManager.instance.DisableBehavior(this, false);
			}
		}
	}

	public class BehaviorTree : Behavior
	{
	}
}
