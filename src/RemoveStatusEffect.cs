/*
 * Action that removes a status effect from the target's HealthExt, passing the force and drop
 * flags along, and can publish the dropped entity.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Landetor;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class RemoveStatusEffect : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		[SerializeField]
		private SharedEntity m_statusEffect = null;

		[SerializeField]
		private SharedBool m_force;

		[SerializeField]
		private SharedBool m_drop;

		[SharedRequired]
		[SerializeField]
		private SharedEntity m_droppedOutput = null;

		public override TaskStatus OnUpdate()
		{
			HealthExt health = m_target.Value.GetExtension<HealthExt>();
			Entity dropped;
			if(health != null && health.RemoveStatusEffect(m_statusEffect.Value, m_force.Value, m_drop.Value, out dropped))
			{
				// The dropped entity is written only after a successful removal, and only when the
				// output is bound to a variable; IsNone marks an unbound slot.
				if(m_droppedOutput != null && !m_droppedOutput.IsNone)
				{
					m_droppedOutput.SetValue(dropped);
				}

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
