/*
 * Behavior-tree action that uses the caster's ability in slot m_slot at ActivationStage.Stage1
 * against the configured target.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Cast : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_caster;

		[SerializeField]
		private TargetData m_target;

		[SerializeField]
		private SharedString m_slot;

		public override TaskStatus OnUpdate()
		{
			CasterExt caster = m_caster.Value.GetExtension<CasterExt>();

			if (caster != null)
			{
				// The task does not check whether the ability took effect; only a missing
				// CasterExt fails.
				caster.UseAbility(m_slot.Value, ActivationStage.Stage1, m_target);

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
