/*
 * Behavior-tree action that asks the target's inventory extension, when present, to add one potion
 * slot.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddPotionSlot : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		public override TaskStatus OnUpdate()
		{
			var inventExt = m_target.Value.GetExtension<InventoryExt>();
			if (inventExt != null)
			{
				inventExt.AddPotionSlot();
				return TaskStatus.Success;
			}
			return TaskStatus.Success;
		}
	}
}
