/*
 * Behavior-tree action that passes m_amount to the target CasterExt's ChangeMana and succeeds; it
 * fails only when the target has no CasterExt.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class ChangeMana : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[SerializeField]
		private SharedInt m_amount;

		public override TaskStatus OnUpdate()
		{
			CasterExt caster = m_target.Value.GetExtension<CasterExt>();

			if (caster != null)
			{
				float amount = caster.ChangeMana(m_amount.Value);

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
