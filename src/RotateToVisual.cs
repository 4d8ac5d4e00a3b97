/*
 * Action that passes Vector3.up scaled by FacingAngle to SetRotation, so an angle of 90 gives (0,
 * 90, 0). It fails when the target has no FacingExt.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class RotateToVisual : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		public override TaskStatus OnUpdate()
		{
			FacingExt facing = m_target.Value.GetExtension<FacingExt>();
			if(facing != null)
			{
				facing.SetRotation(Vector3.up * facing.FacingAngle);

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
