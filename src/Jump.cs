/*
 * Asks the jumper's mover extension to jump with a given force, and can ask it to ignore
 * restrictions. The task fails if there is no mover or the jump is refused.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Jump : Action
	{
	    [RequiredField]
		[SerializeField]
		private SharedEntity m_jumper;

		[SerializeField]
		private SharedVector3 m_force;

		[SerializeField]
		private SharedBool m_ignoreRestrictions;

		public override TaskStatus OnUpdate()
		{
			var jump = m_jumper.Value.GetExtension<MoverExt>();
			if (jump && jump.Jump(m_force.Value, m_ignoreRestrictions.Value))
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
