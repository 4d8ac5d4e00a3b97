/*
 * Behavior tree condition that succeeds only when both shared entities are set and carry the same
 * Id.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
	[TaskCategory ("Landetor")]
	public class CompareEntity : Conditional
	{
		[SharedRequired]
		[SerializeField]
		public SharedEntity m_rhs;
		
		[SharedRequired]
		[SerializeField]
		public SharedEntity m_lhs;
		
		public override TaskStatus OnUpdate ()
		{
			// A null on either side fails instead of counting as a match, even when both sides are
			// null.
			if ((m_rhs.Value != null) && (m_lhs.Value != null))
			{
				if (m_rhs.Value.Id != m_lhs.Value.Id)
				{
					return TaskStatus.Failure;
				}
				
				return TaskStatus.Success;
			}
			
			return TaskStatus.Failure;
		}
	}
}
