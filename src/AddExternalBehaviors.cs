/*
 * Behavior-tree action that attaches the configured behavior container to the target's behavior
 * extension as external behaviors, succeeding only when the target has that extension.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddExternalBehaviors : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;
		[SerializeField]
		private BehaviorContainer m_externalBehaviors = null;

		public override TaskStatus OnUpdate()
		{
			var behaviorExt = m_target.Value.GetExtension<BehaviorExt>();
			if (behaviorExt != null)
			{
				behaviorExt.AddExternalBehaviors(m_externalBehaviors);
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
