/*
 * Counts the target's items whose Hint shares at least one flag with m_hint, which defaults to
 * Relic. It writes the count to m_countOutput and always succeeds, and OnEnd clears the static
 * item buffer.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class GetItemCount : BehaviorDesigner.Runtime.Tasks.Action
	{
		[EnumFlagsObject][SerializeField] private ItemData.ItemHint m_hint = ItemData.ItemHint.Relic;
		[RequiredField]
		[SerializeField] private SharedEntity m_target;

		[RequiredField]
		[SerializeField] private BehaviorDesigner.Runtime.SharedInt m_countOutput;

		private static List<ItemData> sItems = new List<ItemData>();

		public override TaskStatus OnUpdate()
		{
			InventoryExt.GetItems(m_target.Value, sItems, true);
			
			int count = 0;

			foreach(var item in sItems)
			{
				// Example: with m_hint set to two flags, an item carrying either flag, or both,
				// counts once.
				if((item.Hint & m_hint) != 0)
					count++;
			}

			m_countOutput.SetValue(count);

			return TaskStatus.Success;
		}

		public override void OnEnd()
		{
			sItems.Clear();
		}
	}
}
