/*
 * Behavior-tree task that waits for kills entity events and copies the killed entity and the
 * position of the event at m_index into shared variables.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForKillsEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedEntity m_killeeOutput;

        [SharedRequired]
        [SerializeField]
        SharedVector3 m_positionOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Kills;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var kills = m_events[m_index] as EntityEvent.Kills;
            // The killee output may be left as None and is then skipped. The position output is
            // written every time.
            if (m_killeeOutput != null && !m_killeeOutput.IsNone)
            {
                m_killeeOutput.SetValue(kills.Killee);
            }

            m_positionOutput.SetValue(kills.Position);
        }
    }
}
