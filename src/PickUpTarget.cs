/*
 * Action that has m_picker pick up the target entity through the target's ItemExt, passing the
 * purchase flag and slot name along.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class PickUpTarget : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_picker = null;

		[SerializeField]
		private SharedBool m_purchase;

		[SerializeField]
		private SharedString m_slot = null;
		
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;
		
		public override TaskStatus OnUpdate()
		{
			Entity pickupTarget = m_target.Value;
			if(pickupTarget != null)
			{
				ItemExt itemExt = pickupTarget.GetExtension<ItemExt>();
				// Fails when the target is null, has no ItemExt, or Pickup returns false; only a
				// true result from Pickup succeeds.
				if(itemExt != null && itemExt.Pickup(m_picker.Value, m_purchase.Value, m_slot.Value))
					return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
