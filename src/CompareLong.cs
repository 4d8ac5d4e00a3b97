/*
 * Behavior tree conditional that compares a shared long against a second shared long using the
 * selected operation from the IntComparison operation enum. It returns Success when the relation
 * holds and Failure otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using static BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class CompareLong : Conditional
	{
		[SharedRequired]
		[SerializeField] public SharedLong m_long;
		[SerializeField] public Operation m_operation;
		[SerializeField] public SharedLong m_value;

		public override TaskStatus OnUpdate()
		{
			// Each case tests the opposite of its relation and fails on it. For example, LessThan
			// with m_long 3 and m_value 5 skips the 3 >= 5 branch and succeeds.
			switch(m_operation)
			{
				case Operation.LessThan:
					if(m_long.Value >= m_value.Value)
					{
						return TaskStatus.Failure;
					}
					return TaskStatus.Success;
				case Operation.LessThanOrEqualTo:
					if(m_long.Value > m_value.Value)
					{
						return TaskStatus.Failure;
					}
					return TaskStatus.Success;
				case Operation.EqualTo:
					if(m_long.Value != m_value.Value)
					{
						return TaskStatus.Failure;
					}
					return TaskStatus.Success;
				case Operation.NotEqualTo:
					if(m_long.Value == m_value.Value)
					{
						return TaskStatus.Failure;
					}
					return TaskStatus.Success;
				case Operation.GreaterThanOrEqualTo:
					if(m_long.Value < m_value.Value)
					{
						return TaskStatus.Failure;
					}
					return TaskStatus.Success;
				case Operation.GreaterThan:
					if(m_long.Value <= m_value.Value)
					{
						return TaskStatus.Failure;
					}
					return TaskStatus.Success;
				// An operation value outside the six handled cases yields Failure rather than an
				// exception.
				default:
					return TaskStatus.Failure;
			}
		}
	}
}
