/*
 * Sets a named boolean animation state on the target entity and reports Success.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class SetVisualState : Action {
		[RequiredField]
		[SerializeField]
		SharedEntity
		    m_target;

		[SerializeField]
		SharedString
		    m_state;

		[SerializeField]
		SharedBool
		    m_value;

		[SerializeField]
		SharedBool
		    m_updateImmediately;

		public override TaskStatus OnUpdate() {
			m_target.Value.SetAnimationState(m_state.Value, m_value.Value);
			// When this flag is on, UpdateAnimator is called on the same tick so that the new
			// state is pushed at once.
			if ( m_updateImmediately.Value ) {
				m_target.Value.UpdateAnimator();
			}
			return TaskStatus.Success;
		}
	}
}
