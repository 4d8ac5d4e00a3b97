/*
 * Behavior-tree action that calls Clear on the target's MoverExt and succeeds; a target without
 * MoverExt fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class ClearMoveTarget : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		public override TaskStatus OnUpdate()
		{
			MoverExt mover = m_target.Value.GetExtension<MoverExt>();

			if (mover != null)
			{
				mover.Clear();

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
