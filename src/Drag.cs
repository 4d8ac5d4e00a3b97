/*
 * Behavior-tree action that pulls the dragee toward a point by adding acceleration to its
 * rigidbody for one update. The point comes from TargetData in one of four ways, and then m_offet
 * is added. The direction is normalized, so m_force sets the size whatever the distance.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Drag : Action
    {
        [SerializeField] private SharedEntity m_dragee = null;
        [SerializeField] private TargetData m_target;
        [SerializeField] private SharedVector3 m_offet;
        [SerializeField] private SharedFloat m_force;

        public override TaskStatus OnUpdate()
        {
            // Determine the point in world space to pull
            Vector3? targetPosition = null;
            switch (m_target.type)
            {
                case TargetData.TargetType.Entity:
                    if (m_target.target.Value != null)
                    {
                        // The point is flattened on the Y axis. A null entity leaves the point
                        // unset, and the task fails.
                        targetPosition = m_target.target.Value.transform.position.Flatten(Axis.Y);
                    }
                    break;
                case TargetData.TargetType.Position:
                    targetPosition = m_target.position.Value;
                    break;
                case TargetData.TargetType.LocalDirection:
                    // Local directions are read as a point in the dragee's space and turn with it;
                    // global ones are added in world space.
                    targetPosition = m_dragee.Value.transform.TransformPoint(m_target.direction.Value);
                    break;
                case TargetData.TargetType.GlobalDirection:
                    targetPosition = m_dragee.Value.transform.position + m_target.direction.Value;
                    break;
            }

            ColliderExt collider = m_dragee.Value.GetExtension<ColliderExt>();
            if (collider != null && targetPosition.HasValue && collider.Rigidbody != null)
            {
                // Acceleration mode ignores mass. Example: dragee at origin, point (3,0,4), zero
                // offset, force 10 give (6,0,8). A point at the dragee's position adds no force
                // yet still succeeds.
                collider.Rigidbody.AddForce((targetPosition.Value + m_offet.Value - m_dragee.Value.Position).normalized * m_force.Value, ForceMode.Acceleration);
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
