/*
 * Behavior-tree action that changes the target inventory's m_resource by m_amount, passing
 * m_silent and crediting m_source. It fails when the target has no InventoryExt.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using static Landetor.ResourceManager;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class ChangeResource : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[ResourceRefKey]
		[SerializeField]
		private ResourceData m_resource;

		[SerializeField]
		private SharedInt m_amount;

		[SerializeField]
		private SharedBool m_allowPartial;

		[SerializeField]
		private SharedBool m_silent;

		[SharedRequired]
		[SerializeField]
		private SharedEntity m_source;

		public override TaskStatus OnUpdate()
		{
			InventoryExt inventory = m_target.Value.GetExtension<InventoryExt>();

			if (inventory != null)
			{
				// With partial changes allowed the check is skipped; otherwise CanChangeResource
				// must accept the full amount first, or nothing changes and the task fails. kEmpty
				// comes from ResourceManager through the static using.
				if (m_allowPartial.Value || inventory.CanChangeResource(m_resource, m_amount.Value, kEmpty))
				{
					inventory.ChangeResource(m_resource, m_amount.Value, kEmpty, m_silent.Value, m_source.Value);

					return TaskStatus.Success;
				}
			}

			return TaskStatus.Failure;
		}
	}
}
