/*
 * Behavior tree condition that succeeds when the two shared data object values do not differ under
 * != and fails when they do.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class CompareDataObject : Conditional
	{
		[SerializeField]
		public SharedDataObject m_lhs;
		
		[SerializeField]
		public SharedDataObject m_rhs;
		
		public override TaskStatus OnUpdate()
		{
			if (m_lhs.Value != m_rhs.Value)
			{
				return TaskStatus.Failure;
			}
			
			return TaskStatus.Success;
		}
	}
}
