/*
 * Behavior-tree task that waits for streak entity events and copies the streaking entity and the
 * Count of the event at m_index into shared variables.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForStreakEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedEntity m_streakerOutput;

        [SharedRequired]
        [SerializeField]
        SharedInt m_countOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Streak;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var streak = m_events[m_index] as EntityEvent.Streak;
            // Both outputs are written with no None check, so both must be bound in the graph.
            m_streakerOutput.SetValue(streak.Streaker);
            m_countOutput.SetValue(streak.Count);
        }
    }
}
