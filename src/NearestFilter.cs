/*
 * Chooses from the input list the entity closest to the Compare With entity, or the farthest when
 * Invert is set, and stores it in Output. An empty list leaves the result null, so the task fails.
 */
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
	[Serializable, TaskCategory("Landetor/Filters")]
	public class NearestFilter : BehaviorDesigner.Runtime.Tasks.Conditional
	{
		[RequiredField, UnityEngine.SerializeField]
		private SharedEntityList m_input;

		[UnityEngine.SerializeField]
		protected SharedEntity m_output;

		[RequiredField, UnityEngine.SerializeField]
		private SharedEntity m_compareWith;

		[UnityEngine.SerializeField]
		private BehaviorDesigner.Runtime.SharedBool m_invert;


		public override TaskStatus OnUpdate()
		{
			Entity nearest = null;
			for (int i = 0; i < m_input.Value.Count; ++i)
			{
				var element = m_input.Value[i];
				if (nearest == null)
				{	//cache the first
					nearest = element;
					continue;
				}

				if (m_invert.Value)
				{
					// The comparison is strict, so on a tie the element that appears earlier in
					// the list is kept.
					if (Vector3.Distance(element.transform.position, m_compareWith.Value.transform.position) >
						Vector3.Distance(nearest.transform.position, m_compareWith.Value.transform.position))
					{
						nearest = element;
					}
				}
				else if (Vector3.Distance(element.transform.position, m_compareWith.Value.transform.position) <
						 Vector3.Distance(nearest.transform.position, m_compareWith.Value.transform.position))
				{
					nearest = element;
				}
			}
			m_output.Value = nearest;

			return m_output.Value != null ? TaskStatus.Success : TaskStatus.Failure;
		}
	}
}
