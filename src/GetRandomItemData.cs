/*
 * Shuffles the target's items, then fills m_output1 and after it m_output2 with items whose Hint
 * shares a flag with m_hint. It succeeds only when it sets m_output2, and an output that already
 * holds a value is left as is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	public class GetRandomItemData : BehaviorDesigner.Runtime.Tasks.Action
	{
		[RequiredField]
		[SerializeField] private SharedEntity m_target;
		[EnumFlagsObject][SerializeField] private ItemData.ItemHint m_hint;
		[SerializeField] private SharedDataObject m_output1;
		[SerializeField] private SharedDataObject m_output2;

		private static List<ItemData> sItems = new List<ItemData>();

		public override TaskStatus OnUpdate()
		{
			InventoryExt.GetItems(m_target.Value, sItems, false);
			sItems.Shuffle();
			
			foreach(var item in sItems)
			{
				if((item.Hint & m_hint) != 0)
				{
					// With only one matching item, just m_output1 is set and the task fails; with
					// both outputs already set, nothing is written and the task also fails.
					if(m_output1.Value == null)
					{
						m_output1.SetValue(item);
					}
					else if(m_output2.Value == null)
					{
						m_output2.SetValue(item);
						
						return TaskStatus.Success;
					}
				}
			}

			return TaskStatus.Failure;
		}
	}
}
