/*
 * Behavior-tree task that waits for loses-mana entity events and copies the Amount of the event at
 * m_index into the shared int m_amountOutput.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForLoseseManaEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedInt m_amountOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.LosesMana;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var mana = m_events[m_index] as EntityEvent.LosesMana;
            // The amount is written with no None check, so m_amountOutput must be bound in the
            // graph.
            m_amountOutput.SetValue(mana.Amount);
        }
    }
}
