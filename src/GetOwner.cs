/*
 * Behavior-tree action that copies the target entity's Owner into m_output and fails when no
 * target is set.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class GetOwner : Action
    {
        [SerializeField, RequiredField]
        SharedEntity m_target;
        [SerializeField, RequiredField]
        SharedEntity m_output;

        public override TaskStatus OnUpdate()
        {
            // A null target gives Failure and leaves m_output unchanged, but a target whose Owner
            // is null still succeeds.
            if(m_target.Value != null)
            {
                m_output.SetValue(m_target.Value.Owner);
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
