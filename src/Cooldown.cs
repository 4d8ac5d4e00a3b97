/*
 * Starts a cooldown of m_duration on the target's StatusEffectExt when the task starts, then
 * returns Running until that extension's CooldownRatio drops to zero. A target without
 * StatusEffectExt makes OnStart do nothing and the task fail.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	[TaskIcon("{SkinColor}WaitIcon.png")]
	public class Cooldown : BehaviorDesigner.Runtime.Tasks.Conditional
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[SerializeField]
		public BehaviorDesigner.Runtime.SharedFloat m_duration;

		public override void OnStart()
		{
			var statusEffectExt = m_target.Value.GetExtension<StatusEffectExt>();
			if(statusEffectExt != null)
			{
				statusEffectExt.Cooldown(m_duration.Value);
			}
		}

		public override TaskStatus OnUpdate()
		{
			var statusEffectExt = m_target.Value.GetExtension<StatusEffectExt>();
			if(statusEffectExt != null)
			{
				// Any positive ratio means the cooldown is still running; zero or below ends the
				// wait with Success.
				if(statusEffectExt.CooldownRatio > 0f)
					return TaskStatus.Running;
				
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
