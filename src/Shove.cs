/*
 * Pushes an entity through its MoverExt, along the shover's facing turned by a random yaw, with a
 * set speed and duration.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class Shove : Action {
		[RequiredField]
		[SerializeField]
		SharedEntity
		    m_shovee;

		[SerializeField]
		SharedEntity
		    m_shover;

		[SerializeField]
		SharedFloat
		    m_speed = 1.0f;

		[SerializeField]
		SharedVector2
		    m_minAngle;

		[SerializeField]
		SharedVector2
		    m_maxAngle;

		[SerializeField]
		SharedFloat
		    m_duration = 1.0f;

		/// <summary>
		/// Restores the defaults of 1 for speed and duration when the task is reset.
		/// </summary>
		public override void OnReset() {
			m_speed = 1.0f;
			m_duration = 1.0f;
		}

		public override TaskStatus OnUpdate() {
			MoverExt mover = m_shovee.Value.GetExtension<MoverExt>();
			if ( mover != null && m_shover != null && m_shover.Value != null ) {
				// The random yaw uses only the x components of the min and max vectors. With x
				// values of -30 and 30, the direction turns anywhere within that span.
				Quaternion angle = Quaternion.Euler(new Vector3(0, Rand.Range(m_minAngle.Value.x, m_maxAngle.Value.x), 0));
				Vector3 direction = angle * m_shover.Value.transform.forward.Flatten(Axis.Y);
				// The task fails when the shovee has no MoverExt, there is no shover, or the mover refuses the shove.
				if ( mover.Shove(direction, m_speed.Value, m_duration.Value) ) {
					return TaskStatus.Success;
				}
			}

			return TaskStatus.Failure;
		}
	}
}
