/*
 * Throws an entity along an arc away from a knocker or along a fixed direction, using its mover's
 * Launch. The x parts of the min and max angle vectors bound a random turn about the Y axis. The y
 * parts bound the launch angle.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Knockback : Action
	{
        [RequiredField]
		[SerializeField]
		private SharedEntity m_knockee;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_knocker;

		[SerializeField]
		private SharedFloat m_multiplier = 1f;

		[SerializeField]
		private SharedFloat m_speed = 1f;

		[SerializeField]
		private SharedVector3 m_direction;

		[SerializeField]
		private SharedVector2 m_minAngle;

		[SerializeField]
		private SharedVector2 m_maxAngle;

		[SerializeField]
		private SharedBool m_walkable;

		/// <summary>
		/// Puts multiplier and speed back to 1, matching their field defaults.
		/// </summary>
		public override void OnReset()
		{
			m_multiplier = 1f;
			m_speed = 1f;
		}

		public override TaskStatus OnUpdate()
		{
			var knock = m_knockee.Value.GetExtension<MoverExt>();
			if (knock)
			{
				// With no knocker nothing is launched, but the task still succeeds because a mover
				// exists.
				if (m_knocker.Value != null)
				{
					// A zero direction means "push away from the knocker". Any other direction is
					// used instead, whatever the knocker's position.
					if (m_direction.Value == Vector3.zero)
					{
						var variance = Quaternion.Euler(new Vector3(0.0f, Rand.Range(m_minAngle.Value.x, m_maxAngle.Value.x), 0.0f));
						var direction = VectorExtensions.Flatten(m_knockee.Value.Position - m_knocker.Value.Position, Axis.Y);
						// The push direction is normalized, so the multiplier alone sets the
						// distance: a multiplier of 2 puts the target 2 units from the knockee
						// before the random turn.
						var target = m_knockee.Value.Position + variance * direction.normalized * m_multiplier.Value;
						if (m_walkable.Value)
						{
							// With the walkable flag set, the landing point moves to the nearest
							// walkable spot for this entity's agent type.
							target = Simulation.GetNearestWalkablePosition(target, m_knockee.Value.AgentTypeID);
						}
						knock.Launch(target, m_speed.Value, Rand.Range(m_minAngle.Value.y, m_maxAngle.Value.y));
					}
					else
					{
						var variance = Quaternion.Euler(new Vector3(0.0f, Rand.Range(m_minAngle.Value.x, m_maxAngle.Value.x), 0.0f));
						// The given direction is not normalized here, so its length also scales
						// how far the knockee travels.
						var target = m_knockee.Value.Position + variance * m_direction.Value * m_multiplier.Value;
						if (m_walkable.Value)
						{
							target = Simulation.GetNearestWalkablePosition(target, m_knockee.Value.AgentTypeID);
						}
						knock.Launch(target, m_speed.Value, Rand.Range(m_minAngle.Value.y, m_maxAngle.Value.y));
					}
				}				
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
