/*
 * Behavior-tree action that calls the zone's Move with m_direction and m_moveType and always
 * succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class ChangeRoom : Action
	{
		[SerializeField]
		private Direction m_direction;

		[SerializeField]
		private Zone.RoomMoveType m_moveType;

		public override TaskStatus OnUpdate()
		{
			Game.Instance.Simulation.Zone.Move(m_direction, m_moveType);

			return TaskStatus.Success;
		}
	}
}
