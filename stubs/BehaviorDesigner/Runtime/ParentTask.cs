// Stand-in for Behavior Designer's parent tasks (ParentTask, Composite, Decorator, Sequence, Selector, BehaviorReference).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	/// <summary>
	/// A task with children. Each pass BehaviorManager asks CanExecute; while it is true it runs the
	/// child at CurrentChildIndex (OnChildStarted first, OnChildExecuted and Decorate when it
	/// finishes). When CanExecute turns false the parent ends with
	/// OverrideStatus(Decorate(last child status)); a parent that ran no child ends with Success
	/// unless those say otherwise, and one that answers Running keeps running and is asked again
	/// next tick. Decorate answering Running after a child makes the parent wait for the next tick.
	/// A parent without children runs an empty, instantly successful child in their place.
	/// Children can be given with a collection initializer: new Sequence { a, b }.
	/// </summary>
	public abstract class ParentTask : Task, IEnumerable<Task>
	{
		[SerializeReference] public List<Task> children = new List<Task>();

		// Run state kept by BehaviorManager.
		internal int mActiveChild = -1;
		internal int mRunChildCount;
		internal TaskStatus mLastChildStatus;
		EmptyTask mEmptyChild;

		public List<Task> Children { get { return children; } }

		public virtual int MaxChildren() { return int.MaxValue; }

		/// <summary>By default the children run once each, in order.</summary>
		public virtual int CurrentChildIndex() { return mRunChildCount; }

		public virtual bool CanExecute() { return mRunChildCount < System.Math.Max(1, children.Count); }

		public virtual void OnChildStarted() { }

		public virtual void OnChildStarted(int childIndex) { }

		public virtual void OnChildExecuted(TaskStatus childStatus) { }

		public virtual void OnChildExecuted(int childIndex, TaskStatus childStatus) { }

		public virtual TaskStatus Decorate(TaskStatus status) { return status; }

		public virtual TaskStatus OverrideStatus(TaskStatus status) { return status; }

		/// <summary>Conditional aborts are not evaluated by this runtime, so this is never called.</summary>
		public virtual void OnConditionalAbort(int childIndex) { }

		public void AddChild(Task child)
		{
			AddChild(child, children.Count);
		}

		public void AddChild(Task child, int index)
		{
			if (child == null)
			{
				throw new System.ArgumentNullException("child");
			}

			if (children.Count >= MaxChildren())
			{
				throw new System.InvalidOperationException(string.Format("{0} takes at most {1} child task(s)", FriendlyName, MaxChildren()));
			}

			children.Insert(index, child);
		}

		public void Add(Task child)
		{
			AddChild(child);
		}

		public IEnumerator<Task> GetEnumerator()
		{
			return children.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return children.GetEnumerator();
		}

		internal Task ChildAt(int index)
		{
			if (children.Count > 0)
			{
				return children[index];
			}

			if (mEmptyChild == null)
			{
				mEmptyChild = new EmptyTask();
				mEmptyChild.Attach(Owner);
			}

			return mEmptyChild;
		}
	}

	/// <summary>A parent with any number of children.</summary>
	public abstract class Composite : ParentTask
	{
	}

	/// <summary>A parent with one child, which it runs (again) while CanExecute allows.</summary>
	public abstract class Decorator : ParentTask
	{
		public override int MaxChildren() { return 1; }

		public override int CurrentChildIndex() { return 0; }
	}

	/// <summary>Runs the children in order until one fails. Empty: Success.</summary>
	[TaskCategory("Composites")]
	public class Sequence : Composite
	{
		int mIndex;
		TaskStatus mStatus = TaskStatus.Inactive;

		public override int CurrentChildIndex() { return mIndex; }

		public override bool CanExecute() { return mIndex < children.Count && mStatus != TaskStatus.Failure; }

		public override void OnChildExecuted(TaskStatus childStatus)
		{
			mIndex++;
			mStatus = childStatus;
		}

		public override void OnEnd()
		{
			mIndex = 0;
			mStatus = TaskStatus.Inactive;
		}
	}

	/// <summary>Runs the children in order until one succeeds. Empty or all failed: Failure.</summary>
	[TaskCategory("Composites")]
	public class Selector : Composite
	{
		int mIndex;
		TaskStatus mStatus = TaskStatus.Inactive;

		public override int CurrentChildIndex() { return mIndex; }

		public override bool CanExecute() { return mIndex < children.Count && mStatus != TaskStatus.Success; }

		public override void OnChildExecuted(TaskStatus childStatus)
		{
			mIndex++;
			mStatus = childStatus;
		}

		public override TaskStatus OverrideStatus(TaskStatus status)
		{
			return status == TaskStatus.Success ? TaskStatus.Success : TaskStatus.Failure;
		}

		public override void OnEnd()
		{
			mIndex = 0;
			mStatus = TaskStatus.Inactive;
		}
	}

	/// <summary>
	/// Stands for other trees. When its Behavior binds the tree, GetExternalBehaviors is asked once
	/// and the task is replaced by a fresh copy of the referenced tree (several are run in a
	/// Sequence). Left in place when it names none; it then does nothing and succeeds.
	/// </summary>
	public abstract class BehaviorReference : Action
	{
		public ExternalBehavior[] externalBehaviors;

		public virtual ExternalBehavior[] GetExternalBehaviors()
		{
			return externalBehaviors;
		}
	}
}
