/*
 * Action that moves an entity instantly to a point chosen by TargetData: another entity's
 * position, a fixed position, or an offset in local or world space. The point can be flattened on
 * the Y axis, then snapped to the nearest walkable position for the entity's agent type, before
 * the MoverExt teleports it.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Teleport : Action
    {
        [SerializeField, RequiredField]
        private SharedEntity m_teleportee = null;
        [SerializeField]
        private TargetData m_target = default;
        [SerializeField]
        private SharedBool m_flattenY = default;
        [SerializeField]
        private SharedBool m_walkable = default;

        public override TaskStatus OnUpdate()
        {
            // Stays null when an Entity target is empty or the type matches no case, which leads
            // to Failure.
            Vector3? target = null;
            switch (m_target.type)
            {
                case TargetData.TargetType.Entity:
                    if (m_target.target.Value != null)
                    {
                        target = m_target.target.Value.transform.position;
                    }
                    break;
                case TargetData.TargetType.Position:
                    target = m_target.position.Value;
                    break;
                case TargetData.TargetType.LocalDirection:
                    // TransformPoint treats the direction as a local offset, so the teleportee's
                    // rotation and scale apply.
                    target = m_teleportee.Value.transform.TransformPoint(m_target.direction.Value);
                    break;
                case TargetData.TargetType.GlobalDirection:
                    // A world offset is added unchanged. Example: position (1,0,1) plus (0,0,2)
                    // gives (1,0,3).
                    target = m_teleportee.Value.transform.position + m_target.direction.Value;
                    break;
            }
            var mover = m_teleportee.Value.GetExtension<MoverExt>();
            if (mover != null && target.HasValue)
            {
                // Flattening runs before walkable snapping, so the walkable search starts from the
                // flattened point.
                if (m_flattenY.Value)
                {
                    target = target.Value.Flatten(Axis.Y);
                }
                if (m_walkable.Value)
                {
                    target = Simulation.GetNearestWalkablePosition(target.Value, m_teleportee.Value.AgentTypeID);
                }
                mover.Teleport(target.Value);
                return TaskStatus.Success;
            }
            // Fails when the entity has no MoverExt or no target point resolved.
            return TaskStatus.Failure;
        }
    }
}
