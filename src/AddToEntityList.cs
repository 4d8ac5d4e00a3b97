/*
 * Behavior-tree action that appends the entity held in a shared variable to a shared entity list,
 * failing when either shared variable is unset.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddToEntityList : Action
	{
		[RequiredField]
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_entity = null;
		[RequiredField]
		[SharedRequired]
		[SerializeField]
		private SharedEntityList m_entityList = null;

		public override TaskStatus OnUpdate()
		{
			if (m_entity != null && m_entityList != null)
			{
				m_entityList.Add(m_entity.Value);
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
