/*
 * Behavior-tree action that ORs the configured sort-type flags into the target's sorting type, so
 * flags already set are kept.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddSortType : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;
		[SerializeField]
		private Entity.SortType m_type;

		public override TaskStatus OnUpdate()
		{
			m_target.Value.SortingType |= m_type;
			return TaskStatus.Success;
		}
	}
}
