/*
 * Finds m_data among the target's items and enables the entity behind it. It tries the matching
 * status effect on HealthExt first, then the matching equipment on InventoryExt. The task succeeds
 * on the first Enable call that returns true and fails if none does.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class EnableItem : BehaviorDesigner.Runtime.Tasks.Action
	{
		[RequiredField]
		[SerializeField] private SharedEntity m_target;
		[SerializeField] private SharedDataObject m_data;

		/// <summary>
		/// A static buffer shared by every EnableItem instance and filled by GetItems on each
		/// update, so no list is allocated per call.
		/// </summary>
		private static List<ItemData> sItems = new List<ItemData>();

		public override TaskStatus OnUpdate()
		{
			InventoryExt.GetItems(m_target.Value, sItems, true);

			// Neither extension is null-checked, so once a matching item is found the target must
			// have both HealthExt and InventoryExt.
			var healthExt = m_target.Value.GetExtension<HealthExt>();
			var inventoryExt = m_target.Value.GetExtension<InventoryExt>();
			foreach(var item in sItems)
			{
				if(item == m_data.Value)
				{
					var statusEffect = healthExt.GetStatusEffect(item);
					if(statusEffect != null && statusEffect.Entity.Enable())
					{
						return TaskStatus.Success;
					}

					var equip = inventoryExt.GetEquipment(item);
					if(equip != null && equip.Entity.Enable())
					{
						return TaskStatus.Success;
					}
				}
			}
			return TaskStatus.Failure;
		}
	}
}
