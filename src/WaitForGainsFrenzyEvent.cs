/*
 * Behavior-tree task that waits for gains-frenzy entity events and copies the Amount of the event
 * at m_index into the shared float m_amountOutput.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForGainsFrenzyEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedFloat m_amountOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.GainsFrenzy;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var gainsFrenzy = m_events[m_index] as EntityEvent.GainsFrenzy;
            // Frenzy amounts are written as a float, unlike the int amounts of the resource and
            // mana tasks.
            m_amountOutput.SetValue(gainsFrenzy.Amount);
        }
    }
}
