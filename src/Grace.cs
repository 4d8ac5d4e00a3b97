/*
 * Calls Grace on the target's HealthExt and succeeds, or fails without any effect when the target
 * has no HealthExt.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Grace : BehaviorDesigner.Runtime.Tasks.Action
	{
		[RequiredField]
		[SerializeField] private SharedEntity m_target;

		public override TaskStatus OnUpdate()
		{
			var health = m_target.Value.GetExtension<HealthExt>();
			if(health != null)
			{
				health.Grace();
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
