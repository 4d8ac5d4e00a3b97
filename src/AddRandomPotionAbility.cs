/*
 * Behavior-tree action that loads every ability under the potions resource folder and gives the
 * target's caster one picked at random, in the drink slot.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AddRandomPotionAbility : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		public override TaskStatus OnUpdate()
		{
			var caster = m_target.Value.GetExtension<CasterExt>();
			if (caster != null)
			{
				AbilityExt[] potions = Resources.LoadAll<AbilityExt>("Entities/Equipment/Potions");
				// Fails when the target has no caster or the folder holds no potions.
				if (potions.Length != 0)
				{
					AbilityExt potion = potions[Rand.Range(0, potions.Length)];
					caster.AddAbility(potion, "drink");
					return TaskStatus.Success;
				}
			}
			return TaskStatus.Failure;
		}
	}
}
