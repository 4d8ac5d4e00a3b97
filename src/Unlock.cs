/*
 * Behavior tree action that unlocks a configured item in the global game data and always succeeds.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Unlock : BehaviorDesigner.Runtime.Tasks.Action
	{
		[RequiredField]
		[SerializeField] private ItemData m_item;

		public override TaskStatus OnUpdate()
		{
			// The item is a serialized asset reference rather than a shared variable, so it is
			// fixed for each task instance.
			GameData.Instance.Unlock(m_item);
			return TaskStatus.Success;
		}
	}
}
