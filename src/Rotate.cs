/*
 * Action that turns the rotator through its FacingExt using m_angles, and fails when there is no
 * FacingExt.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Rotate : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_rotator = null;

		[SerializeField]
		private SharedVector3 m_angles;

		[SerializeField]
		private SharedBool m_snap;

		public override TaskStatus OnUpdate()
		{
			FacingExt facing = m_rotator.Value.GetExtension<FacingExt>();
			if(facing != null)
			{
				// With snap on it calls Rotate, otherwise RotateTowards. Both branches succeed in
				// the same update without waiting for the turn.
				if(m_snap.Value)
				{
					facing.Rotate(m_angles.Value);
				}
				else
				{
					facing.RotateTowards(m_angles.Value);	
				}
				
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
