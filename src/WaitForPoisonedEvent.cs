/*
 * Behavior-tree task that waits for poisoned entity events and copies the Position of the event at
 * m_index into the shared Vector3 m_positionOutput.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForPoisonedEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedVector3 m_positionOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Poisoned;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var poisoned = m_events[m_index] as EntityEvent.Poisoned;
            // The output is overwritten on each advance, so it shows only the event currently
            // being handled.
            m_positionOutput.SetValue(poisoned.Position);
        }
    }
}
