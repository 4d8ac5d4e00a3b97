/*
 * Behavior tree action that disables input on the target entity's player. It fails when the entity
 * has no player.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
	public class DisableInput : BehaviorDesigner.Runtime.Tasks.Action
	{
		[RequiredField]
		[SerializeField] private SharedEntity m_target;

		public override TaskStatus OnUpdate()
		{
			// An entity without a Player is reported as Failure, so the tree can branch on it.
			if(m_target.Value.Player != null)
			{
				m_target.Value.Player.DisableInput();
				return TaskStatus.Success;
			}
			
			return TaskStatus.Failure;
		}
	}
}
