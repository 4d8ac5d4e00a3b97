/*
 * Reads the costs of type m_costType from the ItemData held in m_data. It passes them to
 * CostExt.Credit together with the target, the source and a one-element list holding
 * m_costModifierKey. When m_data holds no ItemData, nothing is credited and the task fails.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Credit : BehaviorDesigner.Runtime.Tasks.Action
	{ 
		[RequiredField]
		[SerializeField] private SharedEntity m_target;
		[RequiredField]
		[SerializeField] private SharedEntity m_source;
		[SerializeField] private CostExt.CostType m_costType;
		[SerializeField, CostModifierKeyObject] private BehaviorDesigner.Runtime.SharedString m_costModifierKey;
		[SerializeField] private SharedDataObject m_data;
		public override TaskStatus OnUpdate()
		{
			if(m_data.Value is ItemData item)
			{
				var costs = item.GetCosts(m_costType);
				// A fresh list is built on each update, and a null key value still becomes one
				// list entry.
				CostExt.Credit(m_target.Value, m_source.Value, costs, new List<string>{m_costModifierKey.Value});
				
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
