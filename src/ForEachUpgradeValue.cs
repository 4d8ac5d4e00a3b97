/*
 * Runs its child as many times as GameData reports for the upgrade that m_upgrade names. It can
 * stop after a failed run, and Decorate always reports Success.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    public class ForEachUpgradeValue : BehaviorDesigner.Runtime.Tasks.Decorator
    {
        [UpgradeKey]
        [SerializeField]
        private SharedString m_upgrade;

        [SerializeField]
        private SharedBool m_endOnFailure;

        private int mExecutionCount;
        private TaskStatus mExecutionStatus = TaskStatus.Inactive;

        public override bool CanExecute()
        {
            // Looked up on every check, so a changed upgrade value alters the remaining runs; zero
            // or less gives none.
            var count = GameData.Instance.GetUpgradeValue(m_upgrade.Value);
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
