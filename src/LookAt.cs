/*
 * Turns an entity to face a point worked out from an entity, a fixed position, or a direction
 * relative to itself, plus an offset. With snap set, it faces the point at once. Otherwise it
 * turns toward the direction from its own position. It can drop height from what it aims at.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class LookAt : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_looker;

		[SerializeField]
		private TargetData m_target;

		[SerializeField]
		private SharedVector3 m_offset;

		[SerializeField]
		private SharedBool m_flattenY;

		[SerializeField]
		private SharedBool m_snap;

		public override TaskStatus OnUpdate()
		{
			Vector3? position = null;
			switch (m_target.type)
			{
			case TargetData.TargetType.Entity:
				if (m_target.target.Value != null)
				{
					// An entity target is moved to the looker's height so the looker does not tilt
					// up or down.
					position = new Vector3(m_target.target.Value.Position.x, m_looker.Value.Position.y, m_target.target.Value.Position.z);
				}
				break;

			case TargetData.TargetType.Position:
				position = m_target.position.Value;
				break;

			case TargetData.TargetType.LocalDirection:
				position = m_looker.Value.transform.TransformPoint(m_target.direction.Value);
				break;

			case TargetData.TargetType.GlobalDirection:
				position = m_looker.Value.transform.position + m_target.direction.Value;
				break;
			}
			// Adding to a null Nullable<Vector3> gives null, so an unresolved target still fails
			// below.
			position += m_offset.Value;

			var facing = m_looker.Value.GetExtension<FacingExt>();
			if (facing != null && position.HasValue)
			{
				if (m_snap.Value)
				{
					// LookAt gets a world point, while LookTowards gets a direction relative to
					// the looker. That is why only the second branch subtracts the looker's
					// position.
					facing.LookAt(m_flattenY.Value ? position.Value.Flatten(Axis.Y) : position.Value);
				}
				else
				{
					facing.LookTowards(m_flattenY.Value ? (position.Value - m_looker.Value.transform.position).Flatten(Axis.Y) : position.Value - m_looker.Value.transform.position);
				}
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
