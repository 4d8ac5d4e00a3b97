/*
 * Behavior-tree condition that works out a destination from a TargetData setting and asks the
 * mover entity's MoverExt whether that point, shifted by an offset, is blocked. Success means
 * blocked. A clear path, an unresolved destination or a mover without a MoverExt all fall through
 * to Failure.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Returns Success if the target is blocked, otherwise Failure
    /// </summary>
    [TaskCategory("Landetor")]
    public class IsBlocked : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_mover;
        [SerializeField] private TargetData m_target;
        [SerializeField] private Space m_offsetSpace = Space.Self;
        [SerializeField] private SharedVector3 m_offset;

        public override TaskStatus OnUpdate()
        {
            var moverExt = m_mover.Value.GetExtension<MoverExt>();
            if (moverExt != null)
            {
                // Stays null when an Entity target is unset or the type matches no case, which
                // skips the check and yields Failure.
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
                    // LocalDirection treats the direction as a point in the mover's local space,
                    // so its rotation and scale apply. GlobalDirection just adds the vector to the
                    // mover's position: a mover at (2,0,0) with direction (0,0,1) gives (2,0,1).
                    case TargetData.TargetType.LocalDirection:
                        endPos = m_mover.Value.transform.TransformPoint(m_target.direction.Value);
                        break;
                    case TargetData.TargetType.GlobalDirection:
                        endPos = m_mover.Value.transform.position + m_target.direction.Value;
                        break;
                }

                if (endPos != null)
                {
                    // Used as given in World space, or in Self space when no target entity is set.
                    var offset = m_offset.Value;
                    // In Self space the offset is turned by the target entity's transform, when
                    // one is set, even for Position or direction targets.
                    if(m_offsetSpace == Space.Self && m_target.target.Value != null)
                    {
                        offset = m_target.target.Value.transform.TransformDirection(m_offset.Value);
                    }
                    if (moverExt.IsBlocked(endPos.Value + offset))
                    {
                        return TaskStatus.Success;
                    }
                }
            }

            return TaskStatus.Failure;
        }
    }
}
