/*
 * Behavior-tree action that has the charger's CostExt charge the chargee, optionally allowing a
 * partial charge. It succeeds only when Charge returns true and fails when the charger has no
 * CostExt.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Charge : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_chargee;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_charger;

		[SerializeField]
		private SharedBool m_allowPartial;

		public override TaskStatus OnUpdate()
		{
			CostExt cost = m_charger.Value.GetExtension<CostExt>();

			if (cost != null)
			{
				if (cost.Charge(m_chargee.Value, m_allowPartial.Value))
				{
					return TaskStatus.Success;
				}
			}

			return TaskStatus.Failure;
		}
	}
}
