/*
 * Action that rumbles the target's player with m_amount for m_duration. It succeeds when the
 * target entity has a Player and fails otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Rumble : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		[SerializeField]
		private SharedFloat m_amount;

		[SerializeField]
		private SharedFloat m_duration;

		public override TaskStatus OnUpdate()
		{
			if(m_target.Value.Player != null)
			{
				m_target.Value.Player.Rumble(m_amount.Value, m_duration.Value);

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
