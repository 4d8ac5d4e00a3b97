/*
 * Behavior-tree action that clears every hazard of m_type in the current room around a point
 * offset from the target in its local space, using m_radius when positive and m_size otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class ClearHazard : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[SerializeField]
		private SharedVector3 m_offset;

		[SerializeField]
		private HazardExt.HazardType m_type;

		[SerializeField]
		private SharedFloat m_radius;

		[SerializeField]
		private SharedVector3 m_size;

		public override TaskStatus OnUpdate()
		{
			// With no current room there is nothing to clear, and the task still succeeds.
			if (Game.Instance.Simulation.Zone.CurrentRoom == null)
				return TaskStatus.Success;
			foreach (HazardExt hazard in Game.Instance.Simulation.Zone.CurrentRoom.Hazards)
			{
				if (hazard.Type == m_type)
				{
					// The offset is rotated and scaled with the target, and the point is
					// recomputed for each matching hazard.
					Vector3 position = m_target.Value.transform.TransformPoint(m_offset.Value);
					// A radius of 0 or less switches to the m_size overload.
					if (m_radius.Value > 0.0f)
					{
						hazard.Clear(position, m_radius.Value);
					}
					else
					{
						hazard.Clear(position, m_size.Value);
					}
				}
			}

			return TaskStatus.Success;
		}
	}
}
