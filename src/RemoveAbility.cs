/*
 * Action that removes the ability in the named slot from the target's CasterExt. It succeeds only
 * when a CasterExt exists and its RemoveAbility returns true, and fails otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class RemoveAbility : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		[SerializeField]
		private SharedString m_slot = null;

		public override TaskStatus OnUpdate()
		{
			CasterExt caster = m_target.Value.GetExtension<CasterExt>();
			if(caster != null)
			{
				if(caster.RemoveAbility(m_slot.Value))
					return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
