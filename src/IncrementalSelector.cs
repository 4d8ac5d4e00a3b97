/*
 * Composite that runs one child per pass and moves to the next child only after the current one
 * succeeds, staying on the last child once it gets there. The index carries over between runs
 * unless the reset flag is on, in which case awake and restart set it back to the first child.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	[TaskIcon("{SkinColor}SelectorIcon.png")]
	public class IncrementalSelector : Composite
	{
        [SerializeField] private bool m_resetOnRestart = true;

        private int mCurrentChildIndex;
        private TaskStatus mExecutionStatus;

		public override int CurrentChildIndex()
		{
			return mCurrentChildIndex;
		}

		/// <summary>
		/// Execution stops once a child succeeds; OnEnd sets the status back to Inactive so that
		/// success does not block the next run.
		/// </summary>
		public override bool CanExecute()
		{
			return mExecutionStatus != TaskStatus.Success;
		}

		public override void OnChildExecuted(TaskStatus childStatus)
		{
			mExecutionStatus = childStatus;
			if (mExecutionStatus == TaskStatus.Success)
            {
                // Advance up to last child
                mCurrentChildIndex = Mathf.Clamp(mCurrentChildIndex + 1, 0, children.Count - 1);
			}
		}

		public override void OnAwake()
		{
            if (m_resetOnRestart)
            {
    			mCurrentChildIndex = 0;
            }
		}

		public override void OnBehaviorRestart()
		{
            if (m_resetOnRestart)
            {
    			mCurrentChildIndex = 0;
            }
		}

		public override void OnEnd()
		{
            mExecutionStatus = TaskStatus.Inactive;
		}
    }
}
