/*
 * Runs its child as many times as the rounded scratch value that m_scratch names on m_target's
 * ScratchPadExt. It can stop after a failed run, and Decorate always reports Success.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    public class ForEachScratchValue : BehaviorDesigner.Runtime.Tasks.Decorator
    {
        [RequiredField]
        [SerializeField]
        private SharedEntity m_target;

        [ScratchKey]
        [SerializeField]
        private SharedString m_scratch;

        [SerializeField]
        private SharedBool m_endOnFailure;

        private int mExecutionCount;
        private TaskStatus mExecutionStatus = TaskStatus.Inactive;

        public override bool CanExecute()
        {
            var ext = m_target.Value.GetExtension<ScratchPadExt>();
            // The count is read again on every check, so a change during the loop takes effect. A
            // value of 2.6 rounds to 3 runs, and zero or less gives none.
            var count = Mathf.RoundToInt(ext.GetScratchValue(m_scratch.Value));
            return mExecutionCount < count && (m_endOnFailure.Value == false || (m_endOnFailure.Value && mExecutionStatus != TaskStatus.Failure));
        }

        public override TaskStatus Decorate(TaskStatus status)
        {
            return TaskStatus.Success;
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            mExecutionCount++;
            mExecutionStatus = childStatus;
        }

        public override void OnEnd()
        {
            mExecutionCount = 0;
            mExecutionStatus = TaskStatus.Inactive;
        }
    }
}
