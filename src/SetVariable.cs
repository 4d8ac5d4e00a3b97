/*
 * Calls the serialized VariableSetter and turns its boolean result into Success or Failure.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class SetVariable : Action {
		[SerializeField]
		VariableSetter
		    m_variableSetter;

		public override TaskStatus OnUpdate() {
			if ( m_variableSetter.Set() ) {
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
