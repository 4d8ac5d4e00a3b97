/*
 * Behavior-tree action that turns collision between two entities off or on, depending on m_ignore,
 * by calling Physics.IgnoreCollision for every pairing of their colliders.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class IgnoreCollision : Action
    {
        [SerializeField]
        SharedEntity m_source;
        [SerializeField]
        SharedEntity m_target;
        [SerializeField]
        SharedBool m_ignore;

        public override TaskStatus OnUpdate()
        {
            DoIgnoreCollision(m_source.Value, m_target.Value);

            return TaskStatus.Success;
        }

        /// <summary>
        /// Both entities need a ColliderExt. If either lacks one nothing changes, yet OnUpdate
        /// still returns Success.
        /// </summary>
        private void DoIgnoreCollision(Entity entity1, Entity entity2)
        {
            ColliderExt extension1 = entity1.GetExtension<ColliderExt>();
            ColliderExt extension2 = entity2.GetExtension<ColliderExt>();

            if (extension1 != null && extension2 != null)
            {
                // Every collider of the first entity is paired with every collider of the second,
                // so 3 and 2 colliders give 6 calls.
                foreach(Collider collider1 in extension1.Colliders)
                {
                    foreach(Collider collider2 in extension2.Colliders)
                    {
                        Physics.IgnoreCollision(collider1, collider2, m_ignore.Value);
                    }
                }
            }
        }
    }
}
