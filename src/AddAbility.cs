/*
 * Behavior-tree action that gives the target entity's caster extension a new ability in the chosen
 * slot and publishes the resulting ability entity to a shared variable.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddAbility : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;
		[SerializeField]
		private AbilityExt m_ability = null;
		[SharedRequired]
		[SerializeField]
		private SharedEntity m_output = null;
		[SerializeField]
		private SharedString m_slot = null;

		public override TaskStatus OnUpdate()
		{
			var caster = m_target.Value.GetExtension<CasterExt>();
			if (caster != null)
			{
				var ability = caster.AddAbility(m_ability, m_slot.Value);
				if (ability != null)
				{
					// The output variable is optional; success depends only on the caster existing
					// and AddAbility returning an ability.
					if (m_output != null)
					{
						m_output.SetValue(ability.Entity);
					}
					return TaskStatus.Success;
				}
			}
			return TaskStatus.Failure;
		}
	}
}
