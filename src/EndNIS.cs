/*
 * Behavior-tree action that ends a context for the target through StartNIS.PopContext. It fails if
 * the target has no Player or if PopContext returns false.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class EndNIS : Action
    {
        [SerializeField, RequiredField] private SharedEntity m_target = null;

        public override TaskStatus OnUpdate()
        {
            if (m_target.Value.Player != null && StartNIS.PopContext(m_target.Value))
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
