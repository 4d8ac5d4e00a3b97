/*
 * Writes every Entity found under the target entity's hierarchy, except the target itself, into
 * the output list. The task fails when there are none.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[System.Serializable]
	[TaskCategory("Landetor/Filters")]
	public class ChildFilter : Conditional
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		[SharedRequired]
		[SerializeField]
		protected SharedEntityList m_output;

		public override TaskStatus OnUpdate()
		{
			// The results include the target's own component, which the loop then skips.
			m_target.Value.GetComponentsInChildren(sChildren);

			m_output.Value.Clear();
			foreach (var child in sChildren)
			{
				if (child != m_target.Value)
				{
					m_output.Add(child);
				}
			}
			// The static buffer is shared by every instance, so it is emptied once used and does
			// not keep references to entities.
			sChildren.Clear();

			return m_output.Count <= 0 ? TaskStatus.Failure : TaskStatus.Success;
		}

		private static List<Entity> sChildren = new List<Entity>();
	}
}
