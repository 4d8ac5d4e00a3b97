/*
 * Action that breaks a target entity's link. It uses LinkExt when the entity has one, otherwise it
 * clears a direct Link reference on both entities.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Unlink : Action
    {
        [SerializeField, RequiredField]
        private SharedEntity m_target = null;
        [SerializeField]
        private SharedEntity m_unlinker = null;

        public override TaskStatus OnUpdate()
        {
            var link = m_target.Value.GetExtension<LinkExt>();
            if (link != null)
            {
                // The unlinker entity is passed to LinkExt's Unlink.
                link.Unlink(m_unlinker.Value);
                return TaskStatus.Success;
            }
            else if (m_target.Value.Link != null)
            {
                // The partner's back-reference is cleared first because the partner is reached
                // through the target's Link. Clearing the target's side first would lose the way
                // to it.
                m_target.Value.Link.Link = null;
                m_target.Value.Link = null;
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
