/*
 * Behavior-tree task that waits for gold-stolen entity events and copies the Data object of the
 * event at m_index into the shared data-object variable m_dataOutput.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForGoldStolenEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedDataObject m_dataOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.GoldStolen;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var goldStolen = m_events[m_index] as EntityEvent.GoldStolen;
            // Each event's Data is written in turn, once per queued event, as the task advances.
            m_dataOutput.SetValue(goldStolen.Data);
        }
    }
}
