/*
 * Fires a named animation trigger on the target entity and reports Success without checking
 * whether the trigger exists.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class SetVisualTrigger : Action {
		[RequiredField]
		[SerializeField]
		SharedEntity
		    m_target;

		[SerializeField]
		SharedString
		    m_state;

		public override TaskStatus OnUpdate() {
			m_target.Value.SetAnimationTrigger(m_state.Value);
			return TaskStatus.Success;
		}
	}
}
