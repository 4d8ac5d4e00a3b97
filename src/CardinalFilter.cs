/*
 * Keeps only entities lying roughly on a straight line with a reference point along the world X or
 * Z axis. OnUpdate filters the shared input into the shared output: in place when both are the
 * same variable, otherwise by clearing the output and copying the entities that match. The
 * reference point can come from an entity plus offset, a fixed position, or a direction from this
 * task's transform. The task succeeds only when at least one entity is left.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
	[System.Serializable]
	[TaskCategory("Landetor/Filters")]
	public class CardinalFilter : BaseFilter
	{
		[SerializeField]
		private Space m_offsetSpace = Space.Self;

		[SerializeField]
		private TargetData m_target;
		
		[SerializeField]
		private SharedVector3 m_offset;

		[SerializeField]
		private SharedFloat m_tolerance = 1.0f;

		public override TaskStatus OnUpdate()
		{
			// When input and output are the same variable, entries are removed from that list
			// directly, because clearing it first would wipe the input.
			if (m_input == m_output)
			{
				m_output.RemoveAll((entity) =>
				{
					return entity == null || !IsCardinalTo(entity.Position);
				});
			}
			else
			{
				// The output is cleared first, so any entries from an earlier tick are gone.
				m_output.Value.Clear();
				if (m_input is SharedEntity)
				{
					var input = (m_input as SharedEntity);
					if (input.Value != null && IsCardinalTo(input.Value.Position))
					{
						m_output.Add(input.Value);
					}
				}
				else if (m_input is SharedEntityList)
				{
					var input = (m_input as SharedEntityList);
					for (int i = 0; i < input.Count; ++i)
					{
						var entity = input.Value[i];
						if (entity != null && IsCardinalTo(entity.Position))
						{
							m_output.Add(entity);
						}
					}
				}
			}
			// An empty result counts as Failure, so a tree can branch on whether any entity is
			// aligned.
			return m_output.Count <= 0 ? TaskStatus.Failure : TaskStatus.Success;
		}

		/// <summary>
		/// Returns false when no reference point can be worked out, for example an Entity target
		/// that is null.
		/// </summary>
		private bool IsCardinalTo(Vector3 position)
		{
			Vector3? target = null;
			switch (m_target.type)
			{
			case TargetData.TargetType.Entity:
				if (m_target.target.Value != null)
				{
					switch (m_offsetSpace)
					{
					case Space.Self:
						// In Self space the offset is turned by the target's rotation and scale;
						// in World space it is added as it is.
						target = m_target.target.Value.transform.TransformPoint(m_offset.Value);
						break;

					case Space.World:
						target = m_target.target.Value.transform.position + m_offset.Value;
						break;
					}
				}
				break;

			case TargetData.TargetType.Position:
				target = m_target.position.Value;
				break;

			case TargetData.TargetType.LocalDirection:
				target = transform.TransformPoint(m_target.direction.Value);
				break;

			case TargetData.TargetType.GlobalDirection:
				target = transform.position + m_target.direction.Value;
				break;
			}
			
			if (target.HasValue)
			{
				// Only one axis has to match. With tolerance 1, a target at (10,0,4) and a
				// position at (10.5,0,20) have an X gap of 0.5, so this returns true even though Z
				// is far off. Y is never checked.
				if (Mathf.Abs(target.Value.x - position.x) < m_tolerance.Value ||
				    Mathf.Abs(target.Value.z - position.z) < m_tolerance.Value)
				{
					return true;
				}
			}
			return false;
		}
	}
}
