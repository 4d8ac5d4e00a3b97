/*
 * Fires a GoldStolen event on the target, carrying the gold entity's position and item data. It
 * fails when the gold has no ItemExt.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class StealGold : Action {
		[RequiredField]
		[SerializeField]
		SharedEntity
		    m_target;

		[RequiredField]
		[SerializeField]
		SharedEntity m_gold;

		public override TaskStatus OnUpdate() {
			ItemExt goldItem = m_gold.Value.GetExtension<ItemExt>();
			if ( goldItem != null ) {
				m_target.Value.FireEvent(new EntityEvent.GoldStolen(m_gold.Value.Position, goldItem.Data));
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
