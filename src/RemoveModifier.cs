/*
 * Action whose result follows the bool returned by the target entity's own RemoveModifier for
 * m_id. No extension is looked up, so the target's Value must be set.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	[TaskDescription("Removes all Modifiers with the specified Id from the target Entity.  This Id should match the Id of an AddModifier action.\r\n\r\nSucceeds if one or more Modifiers were removed, fails otherwise.")]
	public class RemoveModifier : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		[SerializeField]
		private string m_id;

		public override TaskStatus OnUpdate()
		{
			if(m_target.Value.RemoveModifier(m_id))
				return TaskStatus.Success;

			return TaskStatus.Failure;
		}
	}
}
