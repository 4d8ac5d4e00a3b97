/*
 * Behavior-tree condition that tests for clear space in front of the target. It casts three
 * forward rays, one unit up, from the centre and 0.6 to either side, over m_distance against
 * m_layerMask, ignoring triggers. Any hit fails and all clear succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class CanThrow : Action
	{
		[SerializeField]
		private SharedFloat m_distance = 1.0f;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[SerializeField]
		private LayerMask m_layerMask;

		/// <summary>
		/// Reused by every instance of the task; only whether a count is above zero is read.
		/// </summary>
		private static RaycastHit[] sRaycastResults = new RaycastHit[10];

		public override TaskStatus OnUpdate()
		{
			Entity target = m_target.Value;

			if (Physics.RaycastNonAlloc(target.Position + Vector3.up, target.Forward, sRaycastResults,
				m_distance.Value, m_layerMask, QueryTriggerInteraction.Ignore) > 0 || Physics.RaycastNonAlloc(
				target.Position + Vector3.up + target.Left * 0.6f, target.Forward, sRaycastResults,
				m_distance.Value, m_layerMask, QueryTriggerInteraction.Ignore) > 0 || Physics.RaycastNonAlloc(
				target.Position + Vector3.up + target.Right * 0.6f, target.Forward, sRaycastResults,
				m_distance.Value, m_layerMask, QueryTriggerInteraction.Ignore) > 0)
			{
				return TaskStatus.Failure;
			}
			else
			{
				return TaskStatus.Success;
			}
		}
	}
}
