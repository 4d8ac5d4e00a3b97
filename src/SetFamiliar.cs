/*
 * Behavior tree action that records the target entity's item data as the familiar in the global
 * game data.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
	public class SetFamiliar : BehaviorDesigner.Runtime.Tasks.Action
	{
		[RequiredField]
		[SerializeField] private SharedEntity m_target;

		public override TaskStatus OnUpdate()
		{
			var item = m_target.Value.GetExtension<ItemExt>();
			// Only a missing ItemExt fails; item.Data is passed on even when it is null.
			if(item != null)
			{
				GameData.Instance.SetFamiliar(item.Data);
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
