/*
 * Behavior-tree condition that resolves a target point from TargetData, adds an offset, and asks
 * the mover's MoverExt whether it can reach that point, flying or not according to m_flying. It
 * fails without MoverExt, with an empty entity target, or when the point is unreachable.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class CanReach : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_mover;

		[SerializeField]
		private TargetData m_target;

		[SerializeField]
		private SharedBool m_flying;

		[SerializeField]
		private SharedVector3 m_offset;

		[SerializeField]
		private Space m_offsetSpace = Space.Self;

		public override TaskStatus OnUpdate()
		{
			MoverExt mover = m_mover.Value.GetExtension<MoverExt>();

			if (mover != null)
			{
				Vector3? targetPosition = null;

				// Any target type outside these four cases leaves targetPosition null, which ends
				// in failure.
				switch (m_target.type)
				{
					case TargetData.TargetType.Entity:
						if (m_target.target.Value != null)
						{
							targetPosition = m_target.target.Value.transform.position;
						}
						break;
					case TargetData.TargetType.Position:
						targetPosition = m_target.position.Value;
						break;
					case TargetData.TargetType.LocalDirection:
						// The direction is read in the mover's local space, so (0,0,2) becomes the
						// point two local units along the mover's forward axis.
						targetPosition = m_mover.Value.transform.TransformPoint(m_target.direction.Value);
						break;
					case TargetData.TargetType.GlobalDirection:
						targetPosition = m_mover.Value.transform.position + m_target.direction.Value;
						break;
				}

				if (targetPosition.HasValue)
				{
					// Used unrotated in world space, and also when Self is chosen but no entity
					// target is set.
					Vector3 offset = m_offset.Value;
					// A self-space offset is turned by the target entity's rotation, so it reads
					// the entity target, when one is set, even for non-entity target types.
					if (m_offsetSpace == Space.Self && m_target.target.Value != null)
					{
						offset = m_target.target.Value.transform.TransformDirection(m_offset.Value);
					}

					if (mover.CanReach(targetPosition.Value + offset, m_flying.Value))
					{
						return TaskStatus.Success;
					}
				}
			}

			return TaskStatus.Failure;
		}
	}
}
