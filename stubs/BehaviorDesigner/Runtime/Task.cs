// Stand-in for Behavior Designer's task base classes (Task, Action, Conditional), TaskStatus and task attributes.
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	public enum TaskStatus
	{
		Inactive,
		Failure,
		Success,
		Running
	}

	/// <summary>
	/// A node of a behaviour tree. BehaviorManager drives it: OnAwake when its Behavior is enabled
	/// from a stopped state, OnStart when the node starts, OnUpdate each tick while it runs (leaf
	/// tasks), OnEnd when it finishes or is aborted, OnPause when its Behavior pauses or resumes,
	/// OnBehaviorRestart / OnBehaviorComplete when the whole tree restarts or stops. OnReset is the
	/// editor's "reset to defaults" hook; the runtime does not call it.
	/// A task that is not instant makes its parent wait for the next tick before going on.
	/// </summary>
	public abstract class Task
	{
		protected GameObject gameObject;
		protected Transform transform;

		[SerializeField] string mFriendlyName;
		[SerializeField] bool mIsInstant = true;

		Behavior mOwner;

		// Run state kept by BehaviorManager.
		internal bool mRunning;
		internal int mStartTick = -1;
		internal int mStartsThisTick;
		internal int mRunSerial;
		internal int mParentSerial;

		public Behavior Owner { get { return mOwner; } }

		public string FriendlyName
		{
			get { return string.IsNullOrEmpty(mFriendlyName) ? GetType().Name : mFriendlyName; }
			set { mFriendlyName = value; }
		}

		public bool IsInstant
		{
			get { return mIsInstant; }
			set { mIsInstant = value; }
		}

		public virtual void OnAwake() { }

		public virtual void OnStart() { }

		public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }

		public virtual void OnEnd() { }

		public virtual void OnPause(bool paused) { }

		public virtual void OnBehaviorRestart() { }

		public virtual void OnBehaviorComplete() { }

		public virtual void OnReset() { }

		public T GetComponent<T>()
		{
			return gameObject != null ? gameObject.GetComponent<T>() : default(T);
		}

		/// <summary>Runs a coroutine on the Behavior component that owns this task.</summary>
		public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
		{
			if (mOwner == null)
			{
				throw new System.InvalidOperationException(FriendlyName + " is not bound to a Behavior");
			}

			return mOwner.StartCoroutine(routine);
		}

		public override string ToString()
		{
			return FriendlyName;
		}

		internal void Attach(Behavior owner)
		{
			mOwner = owner;
			gameObject = owner != null ? owner.gameObject : null;
			transform = owner != null ? owner.transform : null;
		}
	}

	/// <summary>A leaf task that does something.</summary>
	public abstract class Action : Task
	{
	}

	/// <summary>A leaf task that checks something and returns Success or Failure.</summary>
	public abstract class Conditional : Task
	{
	}

	/// <summary>Child used by a parent task that has no children, so its loop still turns once per run.</summary>
	internal sealed class EmptyTask : Action
	{
	}

	[System.AttributeUsage(System.AttributeTargets.Class, Inherited = true)]
	public class TaskCategoryAttribute : System.Attribute
	{
		public TaskCategoryAttribute(string category) { Category = category; }
		public string Category { get; private set; }
	}

	[System.AttributeUsage(System.AttributeTargets.Class, Inherited = true)]
	public class TaskDescriptionAttribute : System.Attribute
	{
		public TaskDescriptionAttribute(string description) { Description = description; }
		public string Description { get; private set; }
	}

	[System.AttributeUsage(System.AttributeTargets.Class, Inherited = true)]
	public class TaskIconAttribute : System.Attribute
	{
		public TaskIconAttribute(string iconPath) { IconPath = iconPath; }
		public string IconPath { get; private set; }
	}

	/// <summary>The field must be set; binding a tree logs a warning for each one left unset.</summary>
	public class RequiredFieldAttribute : System.Attribute
	{
	}

	/// <summary>The field is meant to point at a named (shared) variable.</summary>
	public class SharedRequiredAttribute : System.Attribute
	{
	}

	/// <summary>Base of attributes that pick a custom inspector drawer for a task field.</summary>
	public class ObjectDrawerAttribute : System.Attribute
	{
	}
}
