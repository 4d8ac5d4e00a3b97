/*
 * Behavior-tree task that waits for teleports entity events and copies the Position of the event
 * at m_index into the shared Vector3 m_positionOutput.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForTeleportsEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedVector3 m_positionOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Teleports;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var teleports = m_events[m_index] as EntityEvent.Teleports;
            // The output is replaced on each advance, so only the latest teleport position stays
            // visible.
            m_positionOutput.SetValue(teleports.Position);
        }
    }
}
