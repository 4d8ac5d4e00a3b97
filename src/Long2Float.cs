/*
 * Behavior tree action that converts a shared long to a float and writes it to a shared float.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Long2Float : BehaviorDesigner.Runtime.Tasks.Action
	{
		[SharedRequired]
		[UnityEngine.SerializeField] SharedLong m_input;
		[SharedRequired]
		[UnityEngine.SerializeField] SharedFloat m_output;

		public override TaskStatus OnUpdate()
		{
			// Longs beyond 2^24 lose precision in float; for example, 16777217 becomes 16777216.
			m_output.SetValue((float)Convert.ToSingle(m_input.Value));
			return TaskStatus.Success;
		}
	}
}
