/*
 * Behavior-tree task that waits for level-up entity events and copies the Level of the event at
 * m_index into the shared int m_levelOutput.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForLevelUpEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedInt m_levelOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.LevelUp;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var lvlUp = m_events[m_index] as EntityEvent.LevelUp;
            // The output holds the Level carried by the current event, which is replaced on each
            // advance.
            m_levelOutput.SetValue(lvlUp.Level);
        }
    }
}
