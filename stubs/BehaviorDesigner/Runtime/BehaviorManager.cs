// Stand-in for Behavior Designer's BehaviorManager: enables, pauses, restarts and ticks behaviour trees (manual ticking only).
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
	/// <summary>
	/// Runs trees when told to: nothing ticks on its own; the game calls Tick for each tree it runs.
	///
	/// A tick is one pass from the root: running tasks are re-entered, leaf tasks get OnUpdate,
	/// parents drive their children (see ParentTask). How often one task may run within a tick:
	/// - NoDuplicates: at most once; a parent that wants to start a child that already ran this
	///   tick waits for the next tick.
	/// - RetryUntilFailedDetectStale (the default): a decorator may run its child again in the same
	///   tick (so a loop over a list or an event queue finishes at once) until its Decorate answers
	///   Running, which leaves the rest for the next tick. A stale loop waits for the next tick
	///   instead of spinning: a composite choosing again the child it already ran in this pass
	///   (e.g. retrying a failed child), or any task started more than 10000 times in one tick.
	/// In both modes a task that is not instant lets its parent go on only on the next tick.
	///
	/// When the root ends, ExecutionStatus takes its result and OnBehaviorEnd fires. With
	/// RestartWhenComplete the tree restarts at the start of the next tick (OnBehaviorRestart on
	/// every task, OnBehaviorStart); otherwise the Behavior stops (OnBehaviorComplete on every task).
	/// An exception in a task is logged and the task fails.
	/// </summary>
	public class BehaviorManager
	{
		public enum ExecutionsPerTickType
		{
			NoDuplicates,
			RetryUntilFailedDetectStale
		}

		public static BehaviorManager instance = new BehaviorManager();

		const int kMaxStartsPerTick = 10000;

		ExecutionsPerTickType mExecutionsPerTick = ExecutionsPerTickType.RetryUntilFailedDetectStale;
		int mRunSerial;

		public ExecutionsPerTickType ExecutionsPerTick
		{
			get { return mExecutionsPerTick; }
			set { mExecutionsPerTick = value; }
		}

		public bool IsBehaviorEnabled(Behavior behavior)
		{
			return behavior != null && behavior.mTreeEnabled && !behavior.mPaused;
		}

		/// <summary>
		/// Starts the tree (OnAwake on every task, then OnBehaviorStart) unless it already runs; a
		/// paused tree resumes where it was (OnPause(false) on its running tasks).
		/// </summary>
		public void EnableBehavior(Behavior behavior)
		{
			if (behavior == null)
			{
				return;
			}

			behavior.Bind();
			if (behavior.mTreeEnabled)
			{
				if (behavior.mPaused)
				{
					behavior.mPaused = false;
					ForRunning(behavior.mRoot, task => task.OnPause(false));
				}

				return;
			}

			if (behavior.mRoot == null)
			{
				Debug.LogWarning(string.Format("Behavior '{0}' on {1} has no tasks to run", behavior.BehaviorName, behavior.name));
				return;
			}

			behavior.mTreeEnabled = true;
			behavior.mPaused = false;
			behavior.mPendingRestart = false;
			behavior.mGeneration++;
			ForAll(behavior, task => task.OnAwake());
			behavior.mExecutionStatus = TaskStatus.Running;
			behavior.RaiseStart();
		}

		public void DisableBehavior(Behavior behavior)
		{
			DisableBehavior(behavior, false);
		}

		/// <summary>
		/// Pausing keeps the running tasks where they are (OnPause(true)). Stopping ends them
		/// (OnEnd), calls OnBehaviorComplete on every task, sets ExecutionStatus to Inactive and,
		/// if the tree was mid-run, fires OnBehaviorEnd.
		/// </summary>
		public void DisableBehavior(Behavior behavior, bool pause)
		{
			if ((object)behavior == null || !behavior.mTreeEnabled)
			{
				return;
			}

			if (pause)
			{
				if (!behavior.mPaused)
				{
					behavior.mPaused = true;
					ForRunning(behavior.mRoot, task => task.OnPause(true));
				}

				return;
			}

			bool wasRunning = !behavior.mPendingRestart;
			behavior.mGeneration++;
			Abort(behavior.mRoot);
			behavior.mTreeEnabled = false;
			behavior.mPaused = false;
			behavior.mPendingRestart = false;
			ForAll(behavior, task => task.OnBehaviorComplete());
			behavior.mExecutionStatus = TaskStatus.Inactive;
			if (wasRunning)
			{
				behavior.RaiseEnd();
			}
		}

		/// <summary>
		/// Starts an enabled (or paused) tree over from its root: running tasks end, every task gets
		/// OnBehaviorRestart, OnBehaviorStart fires. A stopped tree is left alone; EnableBehavior
		/// starts it fresh.
		/// </summary>
		public void RestartBehavior(Behavior behavior)
		{
			if (behavior != null && behavior.mTreeEnabled)
			{
				Restart(behavior);
			}
		}

		/// <summary>Runs one pass of the tree. Ignored while the tree is stopped, paused or already ticking.</summary>
		public void Tick(Behavior behavior)
		{
			if (behavior == null || !behavior.mTreeEnabled || behavior.mPaused || behavior.mTicking || behavior.mRoot == null)
			{
				return;
			}

			if (behavior.mPendingRestart)
			{
				Restart(behavior);
				if (!behavior.mTreeEnabled || behavior.mPaused)
				{
					return;
				}
			}

			int generation = behavior.mGeneration;
			behavior.mTickCount++;
			behavior.mTicking = true;
			TaskStatus status;
			try
			{
				status = Execute(behavior.mRoot, null, behavior, generation);
			}
			finally
			{
				behavior.mTicking = false;
			}

			if (behavior.mGeneration != generation || status == TaskStatus.Running)
			{
				return;
			}

			behavior.mExecutionStatus = status;
			if (behavior.RestartWhenComplete)
			{
				behavior.mPendingRestart = true;
			}
			else
			{
				behavior.mTreeEnabled = false;
				behavior.mGeneration++;
				ForAll(behavior, task => task.OnBehaviorComplete());
			}

			behavior.RaiseEnd();
		}

		void Restart(Behavior behavior)
		{
			behavior.mGeneration++;
			Abort(behavior.mRoot);
			behavior.mPendingRestart = false;
			ForAll(behavior, task => task.OnBehaviorRestart());
			if (behavior.ResetValuesOnRestart)
			{
				TreeBinder.ResetValues(behavior);
			}

			behavior.mExecutionStatus = TaskStatus.Running;
			behavior.RaiseStart();
		}

		TaskStatus Execute(Task task, ParentTask parent, Behavior behavior, int generation)
		{
			if (!task.mRunning)
			{
				if (task.mStartTick == behavior.mTickCount)
				{
					task.mStartsThisTick++;
				}
				else
				{
					task.mStartTick = behavior.mTickCount;
					task.mStartsThisTick = 1;
				}

				task.mRunSerial = ++mRunSerial;
				task.mParentSerial = parent != null ? parent.mRunSerial : 0;
				task.mRunning = true;
				if (task is ParentTask starting)
				{
					starting.mActiveChild = -1;
					starting.mRunChildCount = 0;
					starting.mLastChildStatus = TaskStatus.Inactive;
				}

				bool started = Guard(task.OnStart);
				if (behavior.mGeneration != generation)
				{
					return TaskStatus.Running;
				}

				if (!started)
				{
					return Finish(task, TaskStatus.Failure);
				}
			}

			TaskStatus status;
			if (task is ParentTask parentTask)
			{
				try
				{
					status = RunParent(parentTask, behavior, generation);
				}
				catch (System.Exception exception)
				{
					Debug.LogException(exception);
					parentTask.mActiveChild = -1;
					status = TaskStatus.Failure;
				}
			}
			else
			{
				try
				{
					status = task.OnUpdate();
				}
				catch (System.Exception exception)
				{
					Debug.LogException(exception);
					status = TaskStatus.Failure;
				}
			}

			if (behavior.mGeneration != generation || status == TaskStatus.Running)
			{
				return TaskStatus.Running;
			}

			return Finish(task, status == TaskStatus.Inactive ? TaskStatus.Success : status);
		}

		static TaskStatus Finish(Task task, TaskStatus status)
		{
			task.mRunning = false;
			Guard(task.OnEnd);
			return status;
		}

		TaskStatus RunParent(ParentTask parent, Behavior behavior, int generation)
		{
			while (true)
			{
				if (parent.mActiveChild >= 0)
				{
					int index = parent.mActiveChild;
					Task child = parent.ChildAt(index);
					TaskStatus childStatus = Execute(child, parent, behavior, generation);
					if (behavior.mGeneration != generation || childStatus == TaskStatus.Running)
					{
						return TaskStatus.Running;
					}

					parent.mActiveChild = -1;
					parent.mRunChildCount++;
					parent.mLastChildStatus = childStatus;
					parent.OnChildExecuted(childStatus);
					parent.OnChildExecuted(index, childStatus);
					TaskStatus decorated = parent.Decorate(childStatus);
					if (behavior.mGeneration != generation || decorated == TaskStatus.Running || !child.IsInstant)
					{
						return TaskStatus.Running;
					}

					continue;
				}

				if (!parent.CanExecute())
				{
					break;
				}

				int next = parent.children.Count > 0 ? parent.CurrentChildIndex() : 0;
				if (next < 0 || (parent.children.Count > 0 && next >= parent.children.Count))
				{
					break;
				}

				if (IsStale(parent, parent.ChildAt(next), behavior))
				{
					return TaskStatus.Running;
				}

				parent.OnChildStarted();
				parent.OnChildStarted(next);
				if (behavior.mGeneration != generation)
				{
					return TaskStatus.Running;
				}

				parent.mActiveChild = next;
			}

			TaskStatus status = parent.OverrideStatus(parent.Decorate(parent.mLastChildStatus));
			return status == TaskStatus.Inactive ? TaskStatus.Success : status;
		}

		bool IsStale(ParentTask parent, Task child, Behavior behavior)
		{
			if (child.mStartTick != behavior.mTickCount)
			{
				return false;
			}

			if (mExecutionsPerTick == ExecutionsPerTickType.NoDuplicates)
			{
				return true;
			}

			if (child.mStartsThisTick >= kMaxStartsPerTick)
			{
				if (child.mStartsThisTick == kMaxStartsPerTick)
				{
					child.mStartsThisTick++;
					Debug.LogWarning(string.Format("Behavior '{0}': {1} started {2} times in one tick, going on next tick", behavior.BehaviorName, child.FriendlyName, kMaxStartsPerTick));
				}

				return true;
			}

			return !(parent is Decorator) && child.mParentSerial == parent.mRunSerial;
		}

		/// <summary>Ends the running tasks, deepest first.</summary>
		static void Abort(Task task)
		{
			if (task == null || !task.mRunning)
			{
				return;
			}

			if (task is ParentTask parent && parent.mActiveChild >= 0)
			{
				Abort(parent.ChildAt(parent.mActiveChild));
				parent.mActiveChild = -1;
			}

			Finish(task, TaskStatus.Inactive);
		}

		static void ForRunning(Task task, System.Action<Task> call)
		{
			if (task == null || !task.mRunning)
			{
				return;
			}

			Guard(() => call(task));
			if (task is ParentTask parent && parent.mActiveChild >= 0)
			{
				ForRunning(parent.ChildAt(parent.mActiveChild), call);
			}
		}

		static void ForAll(Behavior behavior, System.Action<Task> call)
		{
			foreach (var task in behavior.mTasks.ToArray())
			{
				Guard(() => call(task));
			}
		}

		static bool Guard(System.Action call)
		{
			try
			{
				call();
				return true;
			}
			catch (System.Exception exception)
			{
				Debug.LogException(exception);
				return false;
			}
		}
	}
}
