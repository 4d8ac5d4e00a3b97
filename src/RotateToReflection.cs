/*
 * Action that sets the target's facing to the rotation that carries world forward onto
 * m_reflection. Forward then points along that vector. The task fails when the target has no
 * FacingExt.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class RotateToReflection : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;

		[SerializeField]
		private SharedVector3 m_reflection;

		public override TaskStatus OnUpdate()
		{
			FacingExt facing = m_target.Value.GetExtension<FacingExt>();
			if(facing != null)
			{
				facing.SetRotation(Quaternion.FromToRotation(Vector3.forward, m_reflection.Value));

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
