/*
 * Behavior-tree task that waits for spawns entity events and copies the Position of the event at
 * m_index into the shared Vector3 m_positionOutput.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForSpawnsEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedVector3 m_positionOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Spawns;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var spawns = m_events[m_index] as EntityEvent.Spawns;
            // The output is replaced on each advance, so only the latest spawn position stays
            // visible.
            m_positionOutput.SetValue(spawns.Position);
        }
    }
}
