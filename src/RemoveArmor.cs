/*
 * Action that removes armor with m_id from the target's HealthExt. It succeeds whenever a
 * HealthExt exists, since the result of RemoveArmor is not checked.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class RemoveArmor : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		[SerializeField]
		private string m_id;

		public override TaskStatus OnUpdate()
		{
			HealthExt health = m_target.Value.GetExtension<HealthExt>();
			if(health != null)
			{
				health.RemoveArmor(m_id);

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
