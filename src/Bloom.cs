/*
 * Behavior-tree action that switches the camera grayscale's bloom on or off from m_bloom and
 * always succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Bloom : Action
	{
		[SerializeField]
		private SharedBool m_bloom;

		public override TaskStatus OnUpdate()
		{
			Game.Instance.Simulation.CameraController.CameraGrayscale.Bloom(m_bloom.Value);

			return TaskStatus.Success;
		}
	}
}
