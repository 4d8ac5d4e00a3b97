/*
 * Behavior-tree action that makes the owner entity the target's owner, failing with nothing
 * changed when target and owner are the same entity, so this task never makes an entity its own
 * owner.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class SetOwner : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [RequiredField]
        [SerializeField] private SharedEntity m_owner;

        public override TaskStatus OnUpdate()
        {
            if (m_target.Value != m_owner.Value)
            {
                m_target.Value.Owner = m_owner.Value;
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
