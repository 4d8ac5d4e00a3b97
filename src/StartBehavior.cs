/*
 * Starts the behavior with the given name on the target's BehaviorExt. It fails when the target
 * lacks that extension.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class StartBehavior : Action {
		[RequiredField]
		[SerializeField]
		SharedEntity
		    m_target;

		/// <summary>
		/// This is a plain string, so the name is fixed in the inspector and not bound to a shared
		/// variable.
		/// </summary>
		[SerializeField]
		string
		    m_name;

		public override TaskStatus OnUpdate() {
			BehaviorExt behavior = m_target.Value.GetExtension<BehaviorExt>();
			if ( behavior != null ) {
				behavior.StartBehavior(m_name);
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
