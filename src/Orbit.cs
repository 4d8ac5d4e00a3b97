/*
 * Action that sets the orbiter's MoverExt OrbitTarget to the orbit target entity and succeeds at
 * once, or fails when the orbiter has no MoverExt.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Orbit : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_orbiter = null;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_orbitTarget = null;

		public override TaskStatus OnUpdate()
		{
			MoverExt mover = m_orbiter.Value.GetExtension<MoverExt>();
			if(mover != null)
			{
				mover.OrbitTarget = m_orbitTarget.Value;

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
