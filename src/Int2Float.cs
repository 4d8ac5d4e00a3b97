/*
 * Behavior-tree action that copies an int shared variable into a float shared variable and always
 * succeeds.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Int2Float : Action
    {
        [SerializeField, SharedRequired]
        SharedInt m_input;
        [SerializeField, SharedRequired]
        SharedFloat m_output;

        public override TaskStatus OnUpdate()
        {
            // Convert.ToSingle can round large ints; for example, 16777217 becomes 16777216.
            m_output.SetValue(Convert.ToSingle(m_input.Value));

            return TaskStatus.Success;
        }
    }
}
