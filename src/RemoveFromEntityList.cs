/*
 * Action that deletes the shared entity from the shared entity list.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class RemoveFromEntityList : Action
	{
		[RequiredField]
		[SharedRequired]
		[SerializeField]
		private SharedEntityList m_entityList = null;

		[RequiredField]
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_entity = null;

		public override TaskStatus OnUpdate()
		{
			if (m_entity != null && m_entityList != null)
			{	
				// RemoveAll drops every matching element, so duplicates are removed too. The task
				// succeeds even when no element matched.
				m_entityList.RemoveAll(delegate (Entity element)
				{
					return element == m_entity.Value;
				});

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
