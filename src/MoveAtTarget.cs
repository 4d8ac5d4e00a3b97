/*
 * Behavior tree action that gives the owning entity's MoverExt a destination on start. The
 * destination is the target entity's position flattened on Y when one is set, otherwise
 * m_targetPosition.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class MoveAtTarget : Action
	{
		[SerializeField]
		private SharedEntity m_target = null;

		[SerializeField]
		private SharedVector3 m_targetPosition;

		[SerializeField]
		private SharedBool m_runUntilReached;
	
		public override void OnStart()
		{
			Vector3? moveTarget = null;
			if(m_target.Value != null)
				moveTarget = m_target.Value.transform.position.Flatten(Axis.Y);
			else
				moveTarget = m_targetPosition.Value;

			if(moveTarget != null)
			{
				MoverExt mover = GetComponent<Entity>().GetExtension<MoverExt>();
				if(mover != null)
					mover.MoveTarget = moveTarget;
			}
		}

		public override TaskStatus OnUpdate()
		{
			MoverExt mover = GetComponent<Entity>().GetExtension<MoverExt>();
			// Fails without a MoverExt. It stays Running only while MoveTarget is non-null and
			// m_runUntilReached is on, so with the flag off it succeeds on the first update.
			return mover != null ? (mover.MoveTarget != null && m_runUntilReached.Value) ? TaskStatus.Running :  TaskStatus.Success : TaskStatus.Failure;
		}
	}
}
