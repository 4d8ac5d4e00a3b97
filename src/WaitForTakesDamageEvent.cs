/*
 * Behavior-tree task that waits for takes-damage entity events and copies the attacker, the damage
 * amount, the HP change and the damage type of the event at m_index into shared variables.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForTakesDamageEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedEntity m_attackerOutput;

        [SharedRequired]
        [SerializeField]
        SharedInt m_amountOutput;

        [SharedRequired]
        [SerializeField]
        SharedInt m_hpDeltaOutput;

        [SharedRequired]
        [SerializeField]
        SharedDamageType m_typeOutput;

        public override void OnAwake()
        {
            m_type = EntityEvent.EventType.TakesDamage;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var attack = m_events[m_index] as EntityEvent.TakesDamage;
            // The attacker and the type are always written, while the amount and the HP delta are
            // written only when their outputs are bound.
            m_attackerOutput.SetValue(attack.Attacker);
            if (m_amountOutput != null && !m_amountOutput.IsNone)
            {
                m_amountOutput.SetValue(attack.DamageAmount);
            }

            // The HP delta is kept apart from DamageAmount, so a caller can read what actually
            // changed on the entity.
            if (m_hpDeltaOutput != null && !m_hpDeltaOutput.IsNone)
            {
                m_hpDeltaOutput.SetValue(attack.HPDelta);
            }

            m_typeOutput.SetValue(attack.DamageType);
        }
    }
}
