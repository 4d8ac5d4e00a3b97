/*
 * Asks the lander's mover extension to land. The task fails if there is no mover or the request is
 * refused.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Land : Action
	{
	    [RequiredField]
		[SerializeField]
		private SharedEntity m_lander;

		public override TaskStatus OnUpdate()
		{
			var land = m_lander.Value.GetExtension<MoverExt>();
			if (land && land.Land())
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
