/*
 * Picks one entity at random from the input list into Output. On an empty list it fails and leaves
 * Output unchanged.
 */
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
	[Serializable, TaskCategory("Landetor/Filters")]
	public class RandomFilter : BehaviorDesigner.Runtime.Tasks.Conditional
	{
		[RequiredField, UnityEngine.SerializeField]
		private SharedEntityList m_input;

		[RequiredField, UnityEngine.SerializeField]
		protected SharedEntity m_output;


		public override TaskStatus OnUpdate()
		{
			if (m_input.Count > 0)
			{
				m_output.Value = m_input.Value[Rand.Range(0, m_input.Count)];
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
