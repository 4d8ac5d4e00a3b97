/*
 * Runs its child once per entity of m_input and writes the current entity into m_output before
 * each run, in list order or reversed. With m_endOnFailure set, a failed child run stops the loop.
 * Decorate discards the children's results.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskDescription("Runs each child Task one time for each Entity in the Input list.  Always returns Success.")]
    [TaskCategory("Landetor")]
    public class ForEachEntity : BehaviorDesigner.Runtime.Tasks.Decorator
    {
        [RequiredField]
        [SerializeField]
        private SharedEntityList m_input;

        [RequiredField]
        [SerializeField]
        private SharedEntity m_output;

        [SerializeField]
        private SharedBool m_endOnFailure;

        [SerializeField]
        private SharedBool m_reverse;

        private int mIndex;
        private TaskStatus mExecutionStatus = TaskStatus.Inactive;

        public override bool CanExecute()
        {
            // Reduces to: entities remain, and either m_endOnFailure is off or the last child
            // status was not Failure. mExecutionStatus starts as Inactive, so the first run is
            // never blocked.
            return mIndex < m_input.Count && (m_endOnFailure.Value == false || (m_endOnFailure.Value && mExecutionStatus != TaskStatus.Failure));
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            mIndex++;
            mExecutionStatus = childStatus;
            SetIterator();
        }

        public override void OnStart()
        {
            mIndex = 0;
            SetIterator();
        }

        public override void OnEnd()
        {
            mIndex = 0;
            mExecutionStatus = TaskStatus.Inactive;
        }

        public override TaskStatus Decorate(TaskStatus status)
        {
            // In the RetryUntilFailedDetectStale tick mode, a non-instant task reports Running
            // after a finished child while entities remain. Otherwise it reports Success.
            if(IsInstant == false && BehaviorManager.instance.ExecutionsPerTick == BehaviorManager.ExecutionsPerTickType.RetryUntilFailedDetectStale)
            {
                if(status == TaskStatus.Success || status == TaskStatus.Failure)
                {
                    if (CanExecute() == true)
                    {
                        return TaskStatus.Running;
                    }
                }
            }
            return TaskStatus.Success;
        }

        private void SetIterator()
        {
            if (mIndex < m_input.Count)
            {
                m_output.SetValue(m_input.Value[m_reverse.Value ? m_input.Count - mIndex - 1 : mIndex]);
            }
            else
            {
                m_output.SetValue(null);
            }
        }
    }
}
