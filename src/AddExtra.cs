/*
 * Behavior-tree action that appends the configured spawn table to the current zone data's extras
 * list and always succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddExtra : Action
	{
		[RequiredField]
		[SerializeField]
		private Spawner.SpawnTable m_extra = null;

		public override TaskStatus OnUpdate()
		{
			Game.Instance.Simulation.Zone.Data.Extras.Add(m_extra);
			return TaskStatus.Success;
		}
	}
}
