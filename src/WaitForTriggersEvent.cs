/*
 * Behavior-tree task that waits for triggers entity events and copies the triggering entity and
 * the position of the event at m_index into shared variables.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForTriggersEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedEntity m_sourceOutput;

        [SharedRequired]
        [SerializeField]
        SharedVector3 m_positionOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Triggers;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var trigger = m_events[m_index] as EntityEvent.Triggers;
            // The event's Trigger entity is what goes into m_sourceOutput, and both outputs must
            // be bound in the graph.
            m_sourceOutput.SetValue(trigger.Trigger);
            m_positionOutput.SetValue(trigger.Position);
        }
    }
}
