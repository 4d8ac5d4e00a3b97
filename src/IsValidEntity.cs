/*
 * Checks whether an entity is usable: it must be non-null and not shut down. With the invert flag
 * set, it instead succeeds only for a null or shut-down entity.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
	public class IsValidEntity : Conditional
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[SerializeField]
		private SharedBool m_invert;

		public override TaskStatus OnUpdate()
		{
			if (m_invert.Value)
			{
				// The same test appears in both branches; only which status each outcome maps to
				// is swapped.
				if (m_target.Value != null && !m_target.Value.IsShutdown)
				{
					return TaskStatus.Failure;
				}
				return TaskStatus.Success;

			}
			else
			{
				if (m_target.Value != null && !m_target.Value.IsShutdown)
				{
					return TaskStatus.Success;
				}
				return TaskStatus.Failure;
			}
		}
	}
}
