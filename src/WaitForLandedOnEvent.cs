/*
 * Behavior-tree task that waits for landed-on entity events and copies the entity that landed and
 * the position of the event at m_index into shared variables.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForLandedOnEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedEntity m_landerOutput;

        [SharedRequired]
        [SerializeField]
        SharedVector3 m_positionOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.LandedOn;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var landedOn = m_events[m_index] as EntityEvent.LandedOn;
            // Both outputs are written on every advance, with no None check, so both must be bound
            // in the graph.
            m_landerOutput.SetValue(landedOn.Lander);
            m_positionOutput.SetValue(landedOn.Position);
        }
    }
}
