/*
 * Behavior-tree action that adds the configured tag to the target entity, failing only when the
 * shared target holds no entity.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddTag : Action
	{
		[SerializeField]
		private SharedEntity m_target = null;
		[SerializeField]
		private Tag m_tag = null;

		public override TaskStatus OnUpdate()
		{
			if (m_target.Value != null)
			{
				m_target.Value.AddTag(m_tag);
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
