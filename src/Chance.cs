/*
 * Runs its child at most once per activation, and only when Rand.Chance returns true for m_chance;
 * mDone blocks further runs until OnEnd clears it.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Chance : BehaviorDesigner.Runtime.Tasks.Decorator
    {
        [SerializeField]
        public SharedFloat m_chance;
        private bool mDone;

        public override bool CanExecute()
        {
            return !mDone && Rand.Chance(m_chance.Value);
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            mDone = true;
        }

        public override void OnEnd()
        {
            mDone = false;
        }
    }
}
