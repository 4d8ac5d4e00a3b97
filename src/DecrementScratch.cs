/*
 * Behavior-tree action that lowers a named scratch value on the target's ScratchPadExt by
 * m_amount, which defaults to 1. m_target must hold an entity, and the task fails only when that
 * entity has no ScratchPadExt.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    public class DecrementScratch : Action
    {
        [SerializeField, RequiredField] private SharedEntity m_target = null;
        [SerializeField, ScratchKey] private SharedString m_scratch;
        [SerializeField] private SharedInt m_amount = 1;

        public override TaskStatus OnUpdate()
        {
            ScratchPadExt scratch = m_target.Value.GetExtension<ScratchPadExt>();
            if (scratch != null)
            {
                scratch.DecrementScratchValue(m_scratch.Value, m_amount.Value);
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
