/*
 * Writes the configured localization ID into the target entity's TextExt. It succeeds when that
 * extension exists and fails otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class SetText : Action {
		[RequiredField]
		[SerializeField]
		SharedEntity
		    m_target;

		[SerializeField]
		LocID
		    m_locID;

		public override TaskStatus OnUpdate() {
			TextExt textExt = m_target.Value.GetExtension<TextExt>();
			if ( textExt != null ) {
				textExt.LocID = m_locID;
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
