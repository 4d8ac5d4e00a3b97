/*
 * Sets a named float animation value on the target entity and reports Success. The target is
 * required because its Value is used without a null check.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class SetVisualValue : Action {
		[RequiredField]
		[SerializeField]
		SharedEntity
		    m_target;

		[SerializeField]
		SharedString
		    m_state;

		[SerializeField]
		SharedFloat
		    m_value;

		public override TaskStatus OnUpdate() {
			m_target.Value.SetAnimationValue(m_state.Value, m_value.Value);
			return TaskStatus.Success;
		}
	}
}
