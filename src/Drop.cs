/*
 * Behavior-tree action that asks the carrier's CarryExt to drop what it holds, passing m_launch
 * through. It succeeds only if a CarryExt exists and Drop returns true.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Drop : Action
    {
        [SerializeField] private SharedEntity m_carrier = null;
        [SerializeField] private SharedBool m_launch;

        public override TaskStatus OnUpdate()
        {
            CarryExt carry = m_carrier.Value.GetExtension<CarryExt>();
            if (carry != null && carry.Drop(m_launch.Value))
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
