/*
 * Behavior-tree condition that succeeds when the two shared target-type values are equal and fails
 * when they differ, reading both values again on every update.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class CompareTargetType : Conditional
    {
        [RequiredField]
        [SerializeField] private SharedTargetType m_targetType;
        [SerializeField] private SharedTargetType m_compareTo;

        public override TaskStatus OnUpdate()
        {
            if (m_targetType.Value != m_compareTo.Value)
            {
                return TaskStatus.Failure;
            }
            return TaskStatus.Success;
        }
    }
}
