/*
 * Runs its child only on the first activation: mRun is set after the child finishes and is cleared
 * only in OnAwake, never in OnEnd.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class RunOnce : BehaviorDesigner.Runtime.Tasks.Decorator
    {
        private bool mRun;

        public override bool CanExecute()
        {
            return mRun == false;
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            mRun = true;
        }

        public override void OnAwake()
        {
            mRun = false;
        }
    }
}
