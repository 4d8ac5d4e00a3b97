/*
 * Copies the entity at a configured index of the input list into Output and succeeds, or fails
 * when the index is not below the list's count.
 */
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
	[Serializable, TaskCategory("Landetor/Filters")]
	public class IndexFilter : BehaviorDesigner.Runtime.Tasks.Conditional
	{
		[RequiredField, UnityEngine.SerializeField]
		protected SharedEntityList m_input;

		[RequiredField, UnityEngine.SerializeField]
		protected SharedEntity m_output;

		[UnityEngine.SerializeField]
		private BehaviorDesigner.Runtime.SharedInt m_index = 0;


		public override TaskStatus OnUpdate()
		{
			// On failure Output keeps whatever value it held before.
			if (m_index.Value < m_input.Count)
			{
				m_output.Value = m_input.Value[m_index.Value];
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
