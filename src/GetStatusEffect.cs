/*
 * Finds the status effect the target's HealthExt holds for the ItemData in m_data and writes that
 * effect's entity to m_output. It fails when the target has no HealthExt, when m_data holds no
 * ItemData, or when no such effect exists.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	public class GetStatusEffect : BehaviorDesigner.Runtime.Tasks.Action
	{
		[RequiredField]
		[SerializeField] private SharedEntity m_target;
		[SerializeField] private SharedDataObject m_data;
		[SharedRequired]
		[SerializeField] private SharedEntity m_output;

		public override TaskStatus OnUpdate()
		{
			var health = m_target.Value.GetExtension<HealthExt>();
			if(health != null && m_data.Value is ItemData item)
			{
				var statusEffect = health.GetStatusEffect(m_data.Value as ItemData);
				if(statusEffect != null)
				{
					m_output.SetValue(statusEffect.Entity);
					
					return TaskStatus.Success;
				}
			}
			return TaskStatus.Failure;
		}
	}
}
