/*
 * Behavior-tree task that waits for lands entity events and copies the Position of the event at
 * m_index into the shared Vector3 m_positionOutput.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForLandsEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedVector3 m_positionOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Lands;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var lands = m_events[m_index] as EntityEvent.Lands;
            // The value is overwritten on each advance, so only the latest landing stays visible.
            m_positionOutput.SetValue(lands.Position);
        }
    }
}
