/*
 * Behavior tree action that sets the map hint of the current room's encounter to the configured
 * hint type.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class SetEncounterHint : Action
	{
		[SerializeField] private Encounter.MapHintType m_hint;

		public override TaskStatus OnUpdate()
		{
			// Always succeeds. Every link from Game.Instance down to the encounter must exist.
			Game.Instance.Simulation.Zone.CurrentRoom.Encounter.MapHint = m_hint;
			return TaskStatus.Success;
		}
	}
}
