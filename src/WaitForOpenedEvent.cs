/*
 * Behavior-tree task that waits for opened entity events and copies the Position of the event at
 * m_index into the shared Vector3 m_positionOutput.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForOpenedEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedVector3 m_positionOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Opened;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var opened = m_events[m_index] as EntityEvent.Opened;
            // The value is replaced on each advance, so only the latest opening stays visible.
            m_positionOutput.SetValue(opened.Position);
        }
    }
}
