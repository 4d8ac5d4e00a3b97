/*
 * Slows the entity's MoverExt by the given amount for the given duration. It fails when the entity
 * has no mover.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class Slow : Action {
		[RequiredField]
		[SerializeField]
		SharedEntity
		    m_slowee;

		[SerializeField]
		SharedFloat
		    m_amount = 0.01f;

		[SerializeField]
		SharedFloat
		    m_duration = 0.5f;

		/// <summary>
		/// Reset puts back the defaults of 0.01 for amount and 0.5 for duration.
		/// </summary>
		public override void OnReset() {
			m_amount = 0.01f;
			m_duration = 0.5f;
		}

		public override TaskStatus OnUpdate() {
			MoverExt mover = m_slowee.Value.GetExtension<MoverExt>();
			if ( mover != null ) {
				mover.Slow(m_amount.Value, m_duration.Value);
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
