/*
 * Behavior-tree task that waits for limit-reached entity events and copies the Position of the
 * event at m_index into the shared Vector3 m_positionOutput.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForLimitReachedEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedVector3 m_positionOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.LimitReached;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var limitReached = m_events[m_index] as EntityEvent.LimitReached;
            // The position is replaced on each advance, so the output always shows the event now
            // being handled.
            m_positionOutput.SetValue(limitReached.Position);
        }
    }
}
