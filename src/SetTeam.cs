/*
 * Action that assigns the configured alliance team to the target entity and always succeeds,
 * without looking up any extension.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class SetTeam : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		[SerializeField]
		private AllianceManager.Team m_team;
	
		public override TaskStatus OnUpdate()
		{
			m_target.Value.Team = m_team;

			return TaskStatus.Success;
		}
	}
}
