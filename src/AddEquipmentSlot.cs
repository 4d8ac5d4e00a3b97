/*
 * Behavior-tree action that builds an equipment slot from the shared slot key and group index and
 * hands it to the target's inventory extension.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddEquipmentSlot : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;
		[SlotKey]
		[SerializeField]
		private SharedString m_slot = null;
		[SerializeField]
		private SharedInt m_groupIndex = null;

		public override TaskStatus OnUpdate()
		{
			var inventExt = m_target.Value.GetExtension<InventoryExt>();
			if (inventExt != null)
			{
				InventoryExt.EquipmentSlot slot = new InventoryExt.EquipmentSlot();
				slot.slot = m_slot.Value;
				slot.groupIndex = m_groupIndex.Value;
				slot.currentHP = 5;

				// Succeeds only when the inventory accepts the slot; a refused slot or a target
				// without an inventory yields failure.
				if (inventExt.AddEquipmentSlot(slot))
				{
					return TaskStatus.Success;
				}
			}
			return TaskStatus.Failure;
		}
	}
}
