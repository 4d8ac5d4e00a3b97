/*
 * Action task that looks up the target's HealthExt and, when there is one, clears all its status
 * effects and returns Success. An entity without a HealthExt gives Failure and nothing changes.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Removes all of the target Entity's status effects.
    /// </summary>
    [TaskCategory("Landetor")]
    public class RemoveAllStatusEffects : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;

        public override TaskStatus OnUpdate()
        {
            var health = m_target.Value.GetExtension<HealthExt>();

            if (health != null)
            {
                health.RemoveAllStatusEffects();
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
