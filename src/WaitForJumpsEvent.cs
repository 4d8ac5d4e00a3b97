/*
 * Behavior-tree task that waits for jumps entity events and copies the Position of the event at
 * m_index into the shared Vector3 m_positionOutput.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForJumpsEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedVector3 m_positionOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Jumps;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var jumps = m_events[m_index] as EntityEvent.Jumps;
            // The position is overwritten on each advance, so only the latest jump stays visible.
            m_positionOutput.SetValue(jumps.Position);
        }
    }
}
