/*
 * Succeeds only when the target entity's Owner is the same object as the given owner entity.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	public class IsOwner : Conditional
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_owner;

		public override TaskStatus OnUpdate()
		{
			return m_target.Value.Owner != m_owner.Value ? TaskStatus.Failure : TaskStatus.Success;
		}
	}
}
