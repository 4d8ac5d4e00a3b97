/*
 * Shakes the simulation camera once when the task starts, using a fixed pair of arguments picked
 * by the serialized strength level.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class ShakeCamera : Action {
		public enum Strength {
			Light,
			Medium,
			Heavy,
			Super,
		}

		[SerializeField]
		Strength
		    m_strength;

		public override void OnStart() {
			// Both arguments grow with each step from Light to Super. An enum value outside the
			// four cases causes no shake.
			switch ( m_strength ) {
				case Strength.Light:
					Game.Instance.Simulation.CameraController.Shake(0.2f, 0.1f);
					break;
				case Strength.Medium:
					Game.Instance.Simulation.CameraController.Shake(0.3f, 0.2f);
					break;
				case Strength.Heavy:
					Game.Instance.Simulation.CameraController.Shake(0.6f, 0.4f);
					break;
				case Strength.Super:
					Game.Instance.Simulation.CameraController.Shake(1.5f, 0.6f);
					break;
			}
		}
	}
}
