/*
 * Shuffles the shared entity list in place. It fails only when the shared variable itself is
 * missing, because the list value is not checked.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class ShuffleEntityList : Action {
		[RequiredField]
		[SharedRequired]
		[SerializeField]
		SharedEntityList
		    m_entityList;

		public override TaskStatus OnUpdate() {
			if ( m_entityList != null ) {
				m_entityList.Value.Shuffle();
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
