/*
 * Lets the child run only once OnStart has counted at least m_count starts, and then just once
 * until the behavior restarts or completes.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Count : BehaviorDesigner.Runtime.Tasks.Decorator
    {
        [SerializeField]
        public SharedInt m_count;
        private int mCount;
        private bool mDone;

        public override bool CanExecute()
        {
            // Parses as !mDone && !(mCount < m_count). With m_count 3, the first two starts skip
            // the child and the third start runs it.
            return !mDone && mCount < m_count.Value == false;
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            mDone = true;
        }

        public override void OnStart()
        {
            mCount++;
        }

        public override void OnBehaviorRestart()
        {
            mCount = 0;
            mDone = false;
        }

        public override void OnBehaviorComplete()
        {
            mCount = 0;
            mDone = false;
        }
    }
}
