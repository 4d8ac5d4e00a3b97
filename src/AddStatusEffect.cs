/*
 * Behavior-tree action that applies the status effect component found on a shared entity to the
 * target's health extension, passing the configured effect data and source.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskDescription(
		"Add the specified Status Effect to a target.\r\n" +
		"[Level] Can be used internally for any purpose\r\n" +
		"[Duration] \r\n" +
		"    -1 = 'Inifinte'\r\n" +
		"     0 = 'Use default'\r\n" +
		"    >0 = That number of seconds\r\n" +
		"[UserData] Can be interpreted by the Status Effect in any way, similar to Level.")
	]
	[TaskCategory("Landetor")]
	public class AddStatusEffect : Action
	{
		public override TaskStatus OnUpdate()
		{
			HealthExt health = m_target.Value.GetExtension<HealthExt>();
			if (health != null)
			{
				StatusEffectExt statusEffectComp = m_statusEffect.Value.GetComponent<StatusEffectExt>();
				if (statusEffectComp != null)
				{
					HealthExt.AddStatusEffectResult result = health.AddStatusEffect(statusEffectComp, m_data, m_source.Value);
					// Absorbed and Blocked count as success alongside Success; any other result, a
					// target without health, or an effect entity lacking StatusEffectExt gives
					// failure.
					if (result == HealthExt.AddStatusEffectResult.Success ||
						result == HealthExt.AddStatusEffectResult.Absorbed ||
						result == HealthExt.AddStatusEffectResult.Blocked)
					{
						return TaskStatus.Success;
					}
				}
			}
			return TaskStatus.Failure;
		}

		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;
		[SerializeField]
		public SharedEntity m_statusEffect = null;
		/// <summary>
		/// Level, duration and user data for the effect, as laid out in the task description above.
		/// </summary>
		[SerializeField]
		private StatusEffectExt.StatusEffectData m_data = new StatusEffectExt.StatusEffectData();
		[RequiredField]
		[SerializeField]
		private SharedEntity m_source = null;
	}
}
