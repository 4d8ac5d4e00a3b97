/*
 * Behavior tree condition that compares a shared integer with a second shared integer using the
 * chosen comparison, returning Success when the relation holds and Failure otherwise.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Unity.Math;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class CompareInt : Conditional
	{
		[SharedRequired]
		[SerializeField]
		public SharedInt m_int;
		
		/// <summary>
		/// Selects which of the six relational tests the switch applies.
		/// </summary>
		[SerializeField]
		public IntComparison.Operation m_operation;
		
		[SerializeField]
		public SharedInt m_value;
		
		public override TaskStatus OnUpdate()
		{
			// The stored integer is always the left operand: with m_int 3, LessThan and m_value 5
			// the test is 3 < 5, which succeeds.
			switch (m_operation)
			{
				case IntComparison.Operation.LessThan:
				{
					if (m_int.Value < m_value.Value)
					{
						return TaskStatus.Success;
					}
					else
					{
						return TaskStatus.Failure;
					}
				}
				case IntComparison.Operation.LessThanOrEqualTo:
				{
					if (m_int.Value <= m_value.Value)
					{
						return TaskStatus.Success;
					}
					else
					{
						return TaskStatus.Failure;
					}
				}
				case IntComparison.Operation.EqualTo:
				{
					if (m_int.Value == m_value.Value)
					{
						return TaskStatus.Success;
					}
					else
					{
						return TaskStatus.Failure;
					}
				}
				case IntComparison.Operation.NotEqualTo:
				{
					if (m_int.Value != m_value.Value)
					{
						return TaskStatus.Success;
					}
					else
					{
						return TaskStatus.Failure;
					}
				}
				case IntComparison.Operation.GreaterThanOrEqualTo:
				{
					if (m_int.Value >= m_value.Value)
					{
						return TaskStatus.Success;
					}
					else
					{
						return TaskStatus.Failure;
					}
				}
				case IntComparison.Operation.GreaterThan:
				{
					if (m_int.Value > m_value.Value)
					{
						return TaskStatus.Success;
					}
					else
					{
						return TaskStatus.Failure;
					}
				}
			}
			
			// Reached only for an operation value outside the six handled cases, which counts as a
			// failed comparison.
			return TaskStatus.Failure;
		}
	}
}
