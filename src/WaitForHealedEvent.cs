/*
 * Behavior-tree task that waits for healed entity events and copies the healer, the source, the
 * heal amount, the HP change and the damage type of the event at m_index into shared variables.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForHealedEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedEntity m_healerOutput;

        [SharedRequired]
        [SerializeField]
        SharedEntity m_sourceOutput;

        [SharedRequired]
        [SerializeField]
        SharedInt m_amountOutput;

        [SharedRequired]
        [SerializeField]
        SharedInt m_hpDeltaOutput;

        [SharedRequired]
        [SerializeField]
        SharedInt m_typeOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.Healed;
            base.OnAwake();
        }

        protected override void Advance()
        {
            // Both the amount and the HP delta are taken from the event, so a caller can read
            // either one or both.
            var healed = m_events[m_index] as EntityEvent.Healed;

            // Healer and source are always written, while the amount and HP delta are written only
            // when their outputs are bound.
            m_healerOutput.SetValue(healed.Healer);
            m_sourceOutput.SetValue(healed.Source);
            if (m_amountOutput != null && !m_amountOutput.IsNone)
            {
                m_amountOutput.SetValue(healed.HealAmount);
            }

            // An output set to None in the graph is skipped here rather than given a value.
            if (m_hpDeltaOutput != null && !m_hpDeltaOutput.IsNone)
            {
                m_hpDeltaOutput.SetValue(healed.HPDelta);
            }

            m_typeOutput.SetValue(healed.DamageType);
        }
    }
}
