/*
 * Keeps entities whose position lies within a radius of a target point, or beyond it when
 * inverted. TargetData supplies the point in one of four ways: an entity plus an offset, a fixed
 * position, or a direction measured from this task's own transform. OnUpdate caches the squared
 * radius first, and IsValidDistance then compares squared distances so no square root is taken.
 */
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
	[Serializable, TaskCategory("Landetor/Filters")]
	public class DistanceFilter : BaseFilter
	{
		[UnityEngine.SerializeField]
		private Space m_offsetSpace = Space.Self;

		[UnityEngine.SerializeField]
		private BehaviorDesigner.Runtime.SharedFloat m_distance = 1.0f;

		[UnityEngine.SerializeField]
		private TargetData m_target;

		[UnityEngine.SerializeField]
		private BehaviorDesigner.Runtime.SharedVector3 m_offset;

		[UnityEngine.SerializeField]
		private bool m_invert = false;


		/// <summary>
		/// Squared radius, refreshed at the start of each OnUpdate before any distance test reads
		/// it.
		/// </summary>
		private float mDistanceSqr;


		public override TaskStatus OnUpdate()
		{
			// For example, a distance of 3 gives 9, and an entity 2.5 units from the target (6.25
			// squared) passes.
			mDistanceSqr = m_distance.Value * m_distance.Value;

			//apply the filter
			if (m_input == m_output)
			{
				// Null entries are removed as well as entities that are out of range.
				m_output.RemoveAll(entity => entity == null || !IsValidDistance(entity.Position));
			}
			else
			{
				// The existing output list is cleared and reused rather than replaced.
				m_output.Value.Clear();

				if (m_input is SharedEntity)
				{
					var entity = m_input as SharedEntity;
					if (entity.Value != null && IsValidDistance(entity.Value.Position))
					{
						m_output.Add(entity.Value);
					}
				}
				else if (m_input is SharedEntityList)
				{
					var entityList = m_input as SharedEntityList;
					for (int i = 0; i < entityList.Count; ++i)
					{
						var entity = entityList.Value[i];
						if (entity != null && IsValidDistance(entity.Position))
						{
							m_output.Add(entity);
						}
					}
				}
			}

			return m_output.Count > 0 ? TaskStatus.Success : TaskStatus.Failure;
		}


		private bool IsValidDistance(Vector3 position)
		{
			// Stays empty when the target entity is null, which makes every entity fail the test.
			var targetPosition = new Vector3?();
			switch (m_target.type)
			{
				case TargetData.TargetType.Entity:
					if (m_target.target.Value != null)
					{
						switch (m_offsetSpace)
						{
							case Space.World:
								targetPosition = m_target.target.Value.transform.position + m_offset.Value;
								break;
							case Space.Self:
								// In Self space the offset goes through the target's full
								// transform, so (0,0,2) lands two local units ahead of the target,
								// rotated and scaled with it.
								targetPosition = m_target.target.Value.transform.TransformPoint(m_offset.Value);
								break;
						}
					}
					break;
				case TargetData.TargetType.Position:
					targetPosition = m_target.position.Value;
					break;
				case TargetData.TargetType.LocalDirection:
					// Both direction types are measured from the transform this task runs on, not
					// from the target entity.
					targetPosition = transform.TransformPoint(m_target.direction.Value);
					break;
				case TargetData.TargetType.GlobalDirection:
					targetPosition = transform.position + m_target.direction.Value;
					break;
			}

			if (targetPosition.HasValue)
			{
				float distanceSqr = (position - targetPosition.Value).sqrMagnitude;
				// A distance exactly equal to the radius passes only when Invert is off.
				return (m_invert && distanceSqr > mDistanceSqr || !m_invert && distanceSqr <= mDistanceSqr);
			}
			else
			{	//otherwise have no target = no valid distance
				return false;
			}
		}
	}
}
