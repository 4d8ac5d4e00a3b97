/*
 * Condition task that works out a destination from TargetData in the same way as the mover-based
 * check, flattens it on the Y axis, and asks the Simulation for the nearest walkable position for
 * the walker's agent type. The point counts as walkable only when that nearest position is the
 * flattened point itself.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Checks if the target location is walkable.
    /// </summary>
    [TaskCategory("Landetor")]
    public class IsWalkable : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_walker;
        [SerializeField] private TargetData m_target;

        public override TaskStatus OnUpdate()
        {
            // Null when an Entity target is unset, which leads straight to Failure.
            Vector3? endPos = null;

            switch (m_target.type)
            {
                case TargetData.TargetType.Entity:
                    if (m_target.target.Value != null)
                    {
                        endPos = m_target.target.Value.transform.position;
                    }
                    break;
                case TargetData.TargetType.Position:
                    endPos = m_target.position.Value;
                    break;
                case TargetData.TargetType.LocalDirection:
                    endPos = m_walker.Value.transform.TransformPoint(m_target.direction.Value);
                    break;
                case TargetData.TargetType.GlobalDirection:
                    endPos = m_walker.Value.transform.position + m_target.direction.Value;
                    break;
            }

            if (endPos != null)
            {
                Vector3 flatPoint = endPos.Value.Flatten(Axis.Y);

                var nearestPoint = Simulation.GetNearestWalkablePosition(flatPoint, m_walker.Value.AgentTypeID);

                // Unity's Vector3 == allows tiny float differences, so a point already on walkable
                // ground matches its nearest point. Any real shift toward another position means
                // Failure.
                if (nearestPoint == flatPoint)
                {
                    return TaskStatus.Success;
                }
            }

            return TaskStatus.Failure;
        }
    }
}
