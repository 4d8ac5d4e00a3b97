/*
 * Behavior-tree action that swaps the target entity's animator controller for the configured one,
 * succeeding when the entity has an animator and failing with nothing changed when it does not.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class SetAnimationController : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [RequiredField]
        [SerializeField] private RuntimeAnimatorController m_controller;

        public override TaskStatus OnUpdate()
        { 
            if (m_target.Value.Animator != null)
            {
                m_target.Value.Animator.runtimeAnimatorController = m_controller;
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
