/*
 * Action that teleports an entity either to a point offset from a target entity or, if there is no
 * target entity, to a fixed shared position. The point can optionally be flattened on the Y axis,
 * and the move goes through the teleportee's MoverExt.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class TeleportToTarget : Action
    {
        [RequiredField, SerializeField]
        private SharedEntity m_teleportee = null;
        [SerializeField]
        private SharedEntity m_target = null;
        [SerializeField]
        private SharedVector3 m_targetPosition = null;
        [SerializeField]
        private SharedVector3 m_offset = null;
        [SerializeField]
        private SharedBool m_flattenY = null;

        public override TaskStatus OnUpdate()
        {
            Vector3? tel = null;
            // A target entity takes priority, and the fixed position is used only when the target
            // is null.
            if (m_target.Value != null)
            {
                // The offset is in the target's local space, so it rotates and scales with the
                // target.
                tel = m_target.Value.transform.TransformPoint(m_offset.Value);
            }
            else
            {
                tel = m_targetPosition.Value;
            }
            if (tel.HasValue)
            {
                var mover = m_teleportee.Value.GetExtension<MoverExt>();
                if (mover != null)
                {
                    mover.Teleport(m_flattenY.Value ? tel.Value.Flatten(Axis.Y) : tel.Value);
                    return TaskStatus.Success;
                }
                // A missing MoverExt is logged with the entity name before the task fails.
                Debug.LogErrorFormat("Unable to Teleport, no MoverExt on {0}", m_teleportee.Value.name);
            }
            return TaskStatus.Failure;
        }
    }
}
