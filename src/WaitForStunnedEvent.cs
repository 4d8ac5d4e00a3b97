/*
 * Behavior-tree task that waits for stunned entity events and copies the Position of the event at
 * m_index into m_positionOutput when that output is bound.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForStunnedEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedVector3 m_positionOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Stunned;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var stunned = m_events[m_index] as EntityEvent.Stunned;
            // If the output is set to None, the event is still consumed, but no value is written.
            if (m_positionOutput != null && !m_positionOutput.IsNone)
            {
                m_positionOutput.SetValue(stunned.Position);
            }
        }
    }
}
