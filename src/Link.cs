/*
 * Asks the target entity's link extension to link, and fails if the entity has none.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Link : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_target;

		public override TaskStatus OnUpdate()
		{
			var link = m_target.Value.GetExtension<LinkExt>();
			if (link != null)
			{
				link.Link();
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
