/*
 * Behavior-tree action that removes one Tag from the target entity. It fails only when the target
 * is null, and success does not depend on whether the tag was present.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class RemoveTag : Action
    {
        [SerializeField] private SharedEntity m_target = null;
        [SerializeField] private Tag m_tag;

        public override TaskStatus OnUpdate()
        {
            if (m_target.Value != null)
            {
                m_target.Value.RemoveTag(m_tag);

                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
