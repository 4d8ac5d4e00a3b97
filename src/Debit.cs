/*
 * Behavior-tree action that reads m_data as ItemData, gets its costs for m_costType, and calls
 * CostExt.Debit with target, source, partial flag, multiplier and a one-element list holding the
 * cost modifier key.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Debit : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_source;

		[SerializeField]
		private CostExt.CostType m_costType;

		[SerializeField]
		private SharedBool m_allowPartial;

		[SerializeField]
		private SharedFloat m_multiplier = 1.0f;

		[CostModifierKeyObject]
		[SerializeField]
		private SharedString m_costModifierKey;

		[SerializeField]
		private SharedDataObject m_data;

		public override TaskStatus OnUpdate()
		{
			ItemData itemData = m_data.Value as ItemData;
			// Data that is null or not ItemData fails without any debit.
			if (itemData != null)
			{
				System.Collections.Generic.List<ResourceManager.Resource> costs = itemData.GetCosts(m_costType);
				// Succeeds only when Debit returns true; the multiplier defaults to 1.
				if (CostExt.Debit(m_target.Value, m_source.Value, costs, m_allowPartial.Value, m_multiplier.Value, 
					new System.Collections.Generic.List<string>{ m_costModifierKey.Value }))
				{
					return TaskStatus.Success;
				}
			}
			return TaskStatus.Failure;
		}
	}
}
