/*
 * Behavior tree action that marks the target entity's item data as discovered in the global game
 * data.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
	public class Discover : BehaviorDesigner.Runtime.Tasks.Action
	{
		[RequiredField]
		[SerializeField] private SharedEntity m_target;

		public override TaskStatus OnUpdate()
		{
			var item = m_target.Value.GetExtension<ItemExt>();
			// Fails, and leaves GameData untouched, when the entity has no ItemExt or its
			// extension carries no data.
			if(item != null && item.Data != null)
			{
				GameData.Instance.Discover(item.Data);
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
