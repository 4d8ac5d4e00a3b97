/*
 * Behavior tree action that triggers the effects manager's slow-motion effect when the task
 * starts.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class SlowMotion : BehaviorDesigner.Runtime.Tasks.Action
	{
		/// <summary>
		/// OnUpdate is not overridden, so the task's status comes from the base class.
		/// </summary>
		public override void OnStart()
		{
			Game.Instance.FxManager.SlowMotion();
		}
	}
}
