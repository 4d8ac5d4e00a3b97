/*
 * Behavior-tree action that adds a resource cost, built from the configured resource and the
 * shared amount, to the target's cost extension; it fails when the target has no such extension.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddCost : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;
		[ResourceRefKey]
		[SerializeField]
		private ResourceData m_resource = null;
		[SerializeField]
		private SharedInt m_amount = null;

		public override TaskStatus OnUpdate()
		{
			var costable = m_target.Value.GetExtension<CostExt>();
			if (costable != null)
			{
				costable.AddCost(new ResourceManager.Resource(m_resource, m_amount.Value));
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
