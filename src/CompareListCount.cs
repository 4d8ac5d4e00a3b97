/*
 * Behavior tree condition that compares the count of a shared entity list with a shared integer
 * using the chosen comparison, succeeding when the relation holds and failing otherwise.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Unity.Math;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class CompareListCount : Conditional
	{
		[SharedRequired]
		[SerializeField]
		public SharedEntityList m_list;
		
		[SerializeField]
		public IntComparison.Operation m_operation;
		
		[SerializeField]
		public SharedInt m_count;
		
		public override TaskStatus OnUpdate()
		{
			// The list count is the left operand: 2 entities with GreaterThanOrEqualTo and m_count
			// 2 gives 2 >= 2 and succeeds, and an empty list with EqualTo and 0 also succeeds.
			switch (m_operation)
			{
				case IntComparison.Operation.LessThan:
				{
					if (m_list.Count < m_count.Value)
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
					if (m_list.Count <= m_count.Value)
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
					if (m_list.Count == m_count.Value)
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
					if (m_list.Count != m_count.Value)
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
					if (m_list.Count >= m_count.Value)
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
					if (m_list.Count > m_count.Value)
					{
						return TaskStatus.Success;
					}
					else
					{
						return TaskStatus.Failure;
					}
				}
			}
			
			// Any operation value not among the six cases falls through to here and fails.
			return TaskStatus.Failure;
		}
	}
}
