/*
 * Launches an entity toward a target point with its mover extension. The point is worked out from
 * an entity, a fixed position, or a direction relative to the launchee. An offset is added, and
 * the point can be snapped to walkable ground. The launch angle is chosen at random between the
 * min and max angles.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Launch : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_launchee;

		[SerializeField]
		private TargetData m_target;

		[SerializeField]
		private SharedVector3 m_offset;

		[SerializeField]
		private SharedFloat m_speed = 1f;

		[SerializeField]
		private SharedFloat m_minAngle;

		[SerializeField]
		private SharedFloat m_maxAngle;

		[SerializeField]
		private SharedBool m_walkable = true;

		/// <summary>
		/// Resets speed to 1, the same as the field default.
		/// </summary>
		public override void OnReset()
		{
			m_speed = 1f;
		}

		public override TaskStatus OnUpdate()
		{
			var launch = m_launchee.Value.GetExtension<MoverExt>();
			if (launch != null)
			{
				Vector3? position = null;
				switch (m_target.type)
				{
				case TargetData.TargetType.Entity:
					if (m_target.target.Value != null)
					{
						// For an entity target the launchee's own height is kept, so only the
						// target's X and Z matter.
						position = new Vector3(m_target.target.Value.Position.x, m_launchee.Value.Position.y, m_target.target.Value.Position.z);
					}
					break;

				case TargetData.TargetType.Position:
					position = m_target.position.Value;
					break;

				case TargetData.TargetType.LocalDirection:
					// LocalDirection is turned into a world point in the launchee's local space.
					// GlobalDirection is just added to its world position.
					position = m_launchee.Value.transform.TransformPoint(m_target.direction.Value);
					break;

				case TargetData.TargetType.GlobalDirection:
					position = m_launchee.Value.transform.position + m_target.direction.Value;
					break;
				}

				if (position.HasValue)
				{
					// The offset is added in world space after the base point is chosen, and
					// before the walkable snap.
					Vector3 target = position.Value + m_offset.Value;

					if (m_walkable.Value)
					{
						target = Simulation.GetNearestWalkablePosition(target, m_launchee.Value.AgentTypeID);
					}

					launch.Launch(target, m_speed.Value, Rand.Range(m_minAngle.Value, m_maxAngle.Value));

					return TaskStatus.Success;
				}
			}
			// Failure covers a missing mover and an Entity target that is null.
			return TaskStatus.Failure;
		}
	}
}
