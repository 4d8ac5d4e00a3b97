/*
 * Behavior-tree action that adds the configured log entry to the global game data and always
 * succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddLogEntry : Action
	{
		[RequiredField]
		[SerializeField]
		private LogEntryData m_entry = null;

		public override TaskStatus OnUpdate()
		{
			GameData.Instance.AddLogEntry(m_entry);
			return TaskStatus.Success;
		}
	}
}
