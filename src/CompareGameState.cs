/*
 * Behavior tree condition that tests the global game's current state against a configured state,
 * succeeding on a match or, when inverted, on a mismatch.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class CompareGameState : Conditional
	{
		[SerializeField]
		public Game.GameState m_state;

		[SerializeField]
		private SharedBool m_invert;
		
		public override TaskStatus OnUpdate()
		{
			bool result = m_invert.Value ? Game.Instance.State != m_state : Game.Instance.State == m_state;
			
			if (result)
			{
				return TaskStatus.Success;
			}
			
			return TaskStatus.Failure;
		}
	}
}
