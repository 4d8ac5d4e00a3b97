/*
 * Behavior-tree action that empties the shared entity list in place, so every task sharing it sees
 * it empty; always succeeds.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class ClearEntityList : Action
	{
		[RequiredField]
		[SharedRequired]
		[SerializeField]
		private SharedEntityList m_entityList;

		public override TaskStatus OnUpdate()
		{
			m_entityList.Value.Clear();
			return TaskStatus.Success;
		}
	}
}
