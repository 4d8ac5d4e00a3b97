/*
 * Makes the Entity on this task's own object face a point. The point is the target entity's
 * position when one is set, and the fixed point otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class LookAtTarget : Action
	{
		[SerializeField]
		private SharedEntity m_target;

		[SerializeField]
		private SharedVector3 m_point;

		public override TaskStatus OnUpdate()
		{
			Vector3 position = Vector3.zero;
			// A set target entity always wins over the point field, so the point is used only when
			// the target is null.
			if (m_target.Value != null)
			{
				position = m_target.Value.transform.position;
			}
			else
			{
				position = m_point.Value;
			}

			FacingExt facing = GetComponent<Entity>().GetExtension<FacingExt>();
			if (facing != null)
			{
				facing.LookAt(position);
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
