/*
 * Action that halts a target entity by zeroing its collider rigidbody's linear velocity. It fails
 * when the entity has no ColliderExt.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class StopMoving : Action
    {
        [SerializeField, RequiredField]
        private SharedEntity m_target = null;
        
        public override TaskStatus OnUpdate()
        {
            var collider = m_target.Value.GetExtension<ColliderExt>();
            if (collider != null)
            {
                // Only linear velocity is cleared, so angular velocity stays as it was.
                collider.Rigidbody.velocity = Vector3.zero;
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
