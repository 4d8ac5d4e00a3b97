/*
 * Behavior-tree task that waits for gains-ability entity events and copies the Ability of the
 * event at m_index into the shared entity m_abilityOutput.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Events")]
    public class WaitForGainsAbilityEvent : WaitForEvent
    {
        [SharedRequired]
        [SerializeField]
        SharedEntity m_abilityOutput;

        public override void OnAwake()
        {
            // The event type is set before base.OnAwake, so it is already in place when the base
            // setup runs.
            m_type = EntityEvent.EventType.GainsAbility;
            base.OnAwake();
        }

        protected override void Advance()
        {
            var gainsAbility = m_events[m_index] as EntityEvent.GainsAbility;
            m_abilityOutput.SetValue(gainsAbility.Ability);
        }
    }
}
