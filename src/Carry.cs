/*
 * Behavior-tree action that asks the carrier's CarryExt to carry the carryable, succeeding only
 * when Carry returns true; a null carrier, missing extension or null carryable fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Carry : Action
	{
		[SerializeField]
		private SharedEntity m_carrier;

		[SerializeField]
		private SharedEntity m_carryable;

		public override TaskStatus OnUpdate()
		{
			if (m_carrier.Value != null)
			{
				CarryExt carry = m_carrier.Value.GetExtension<CarryExt>();

				if (carry != null && m_carryable.Value != null)
				{
					if (carry.Carry(m_carryable.Value))
					{
						return TaskStatus.Success;
					}
				}
			}

			return TaskStatus.Failure;
		}
	}
}
