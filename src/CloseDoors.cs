/*
 * Closes the doors of the current room in the active zone and always reports success.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class CloseDoors : BehaviorDesigner.Runtime.Tasks.Action
	{
		public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
		{
			Game.Instance.Simulation.Zone.CurrentRoom.CloseDoors();

			return TaskStatus.Success;
		}
	}
}
