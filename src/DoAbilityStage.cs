/*
 * Behavior reference that runs one ability stage by taking, from the AbilityExt on the same
 * GameObject, the behavior whose index equals the AbilityStage value.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor/Hidden")]
    public class DoAbilityStage : BehaviorReference
    {
        [SerializeField] private AbilityStage m_stage;

        public override ExternalBehavior[] GetExternalBehaviors()
        {
            var component = gameObject.GetComponent<AbilityExt>();
            if (component != null)
            {
                // With no AbilityExt or too few behaviors, externalBehaviors is returned
                // unchanged.
                if (component.Behaviors.Count > (int) m_stage)
                {
                    externalBehaviors = new ExternalBehavior[] { component.Behaviors[(int)m_stage] };
                }
            }

            return externalBehaviors;
        }
    }
}
