/*
 * Keeps one entity in a distance band around another by setting where its mover should go. If it
 * is farther than distance plus leash, it heads to the nearest walkable spot at the other entity.
 * If it is closer than distance, it backs away. Within the band, movement is cleared.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class KeepAway : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_from;

		[SerializeField]
		private SharedFloat m_distance;

		[SerializeField]
		private SharedFloat m_leash;

		public override TaskStatus OnUpdate()
		{
			var move = m_target.Value.GetExtension<MoverExt>();
			if (move != null)
			{
				var distance = Vector3.Distance(m_target.Value.Position, m_from.Value.Position);
				// With distance 5 and leash 2, a gap above 7 moves it back toward the other
				// entity, a gap below 5 pushes it away, and a gap from 5 to 7 stops it.
				if (distance > m_distance.Value + m_leash.Value)
				{
					Vector3 position = Simulation.GetNearestWalkablePosition(m_from.Value.Position, m_target.Value.AgentTypeID);
					move.MoveTarget = position;
				}
				else if (distance < m_distance.Value)
				{
					Vector3 direction = (m_target.Value.Position - m_from.Value.Position);
					direction.Normalize();
					// The retreat point lies distance units beyond the target's current position,
					// along the line pointing away from the other entity.
					Vector3 position = Simulation.GetNearestWalkablePosition(m_target.Value.Position + direction * m_distance.Value, m_target.Value.AgentTypeID);
					move.MoveTarget = position;
				}
				else
				{
					move.Clear();
				}
			}
			// Success is returned even when the target has no mover.
			return TaskStatus.Success;
		}
	}
}
