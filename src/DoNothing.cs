/*
 * Behavior-tree action that has no effect and completes with Success on its first update.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    [TaskDescription("The DoNothing task does nothing.  Returns success always.")]
    public class DoNothing : Action
    {
        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }
}
