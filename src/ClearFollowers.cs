/*
 * Behavior tree action that tells the target entity to clear its followers.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class ClearFollowers : BehaviorDesigner.Runtime.Tasks.Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;

        public override TaskStatus OnUpdate()
        {
            // There is no failure path: the task returns Success as soon as this call returns.
            m_target.Value.ClearFollowers();
            return TaskStatus.Success;
        }
    }
}
