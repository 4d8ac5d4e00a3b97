/*
 * Behavior tree condition that succeeds only when the two shared damage type values compare equal,
 * and fails otherwise.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Compares damage types
    /// </summary>
    [TaskCategory("Landetor")]
    public class CompareDamageType : Conditional
    {
        [RequiredField]
        [SerializeField]
        private SharedDamageType m_damageType;

        [SerializeField]
        private SharedDamageType m_compareTo;

        public override TaskStatus OnUpdate()
        {
            // The comparison runs on every tick, so changes to either shared value take effect
            // right away.
            if(m_damageType.Value != m_compareTo.Value)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
