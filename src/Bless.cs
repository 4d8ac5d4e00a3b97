/*
 * Behavior-tree action that grants a blessing through the target's HealthExt. With
 * m_incrementExisting set, it first walks the current status effects and re-adds the prefab of
 * each blessing, looked up by the effect entity's Guid. The first accepted result ends the task.
 * Otherwise, or when no existing blessing is accepted, it falls back to AddRandomBlessing.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using static Landetor.HealthExt;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Bless : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_source;

		[SerializeField]
		private SharedBool m_incrementExisting;

		public override TaskStatus OnUpdate()
		{
			if (m_target.Value != null)
			{
				HealthExt health = m_target.Value.GetExtension<HealthExt>();

				if (health != null)
				{
					if (m_incrementExisting.Value)
					{
						foreach (StatusEffectExt statusEffect in health.StatusEffects)
						{
							if (statusEffect.IsBlessing)
							{
								StatusEffectExt statusEffectPrefab = GameData.Instance.GetStatusEffect(statusEffect.Entity.Guid);
								if (statusEffectPrefab != null)
								{
									// The data's first constructor argument is 1, and the
									// remaining fields are zero, empty or false.
									AddStatusEffectResult result =
										health.AddStatusEffect(statusEffectPrefab, new StatusEffectExt.StatusEffectData(1, 0.0f, 0, string.Empty, string.Empty, false),
										m_source.Value);

									// Absorbed and Blocked also count, so a blessing that was
									// stopped still ends the task without a random blessing.
									if (result == AddStatusEffectResult.Success || result == AddStatusEffectResult.Absorbed ||
										result == AddStatusEffectResult.Blocked)
									{
										return TaskStatus.Success;
									}
								}
							}
						}
					}

					if (health.AddRandomBlessing(m_source.Value))
					{
						return TaskStatus.Success;
					}
				}
			}

			// Reached with no target, no HealthExt, or when AddRandomBlessing returns false.
			return TaskStatus.Failure;
		}
	}
}
