/*
 * Behavior-tree action that adds m_amount to the target LightExt's Brightness, so a negative
 * amount lowers it, and succeeds; it fails only when the target has no LightExt.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class ChangeBrightness : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[SerializeField]
		private SharedFloat m_amount;

		public override TaskStatus OnUpdate()
		{
			LightExt light = m_target.Value.GetExtension<LightExt>();

			if (light != null)
			{
				light.Brightness += m_amount.Value;

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
