/*
 * Behavior tree action that converts a shared float to a long, optionally negates it, and writes
 * the result to a shared long.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Float2Long : BehaviorDesigner.Runtime.Tasks.Action
	{
		[SharedRequired]
		[SerializeField] SharedFloat m_input;
		[SharedRequired]
		[SerializeField] SharedLong m_output;
		[SerializeField] SharedBool m_negate;

		public override TaskStatus OnUpdate()
		{
			// Convert.ToInt64 rounds to the nearest integer, with halves going to even, rather
			// than truncating. So 2.5 gives 2, 3.7 gives 4, and 3.7 with m_negate set gives -4.
			m_output.SetValue((long)Convert.ToInt64(m_input.Value) * (m_negate.Value == true ? -1 : 1));
			return TaskStatus.Success;
		}
	}
}
