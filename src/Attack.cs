/*
 * Behavior-tree action that, in one update, fires an Attack event on the attacker and an Attacked
 * event on the target, naming the attacker and origin, then always succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Attack : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_attacker;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_origin;

		public override TaskStatus OnUpdate()
		{
			m_attacker.Value.FireEvent(new EntityEvent.Attack(m_target.Value.Position, m_target.Value));

			m_target.Value.FireEvent(new EntityEvent.Attacked(m_target.Value.Position, m_attacker.Value,
				m_origin.Value));

			HealthExt healthExt = m_target.Value.GetExtension<HealthExt>();

			// A target without HealthExt, or with ShowInUI off, gets no HP bar, but the task still
			// succeeds.
			if (healthExt != null && healthExt.ShowInUI)
			{
				Game.Instance.Hud.ShowEnemeyHPBar(m_target.Value);
			}

			return TaskStatus.Success;
		}
	}
}
