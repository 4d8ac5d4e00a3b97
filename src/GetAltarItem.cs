/*
 * Looks up the ItemData for GameData's AltarItemID and writes it to m_dataOutput. When no item is
 * found for that ID, the task fails and leaves the output untouched.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class GetAltarItem : BehaviorDesigner.Runtime.Tasks.Action
	{
		[RequiredField]
		[SerializeField] private SharedDataObject m_dataOutput;

		public override TaskStatus OnUpdate()
		{
			var item = GameData.Instance.GetItemData(GameData.Instance.AltarItemID);
			
			if(item != null)
			{
				m_dataOutput.SetValue(item);

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
