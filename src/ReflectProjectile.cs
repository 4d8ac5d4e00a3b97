/*
 * Action that makes the reflectee's ProjectileExt reflect off the reflector entity and succeeds,
 * or fails when the reflectee has no ProjectileExt.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class ReflectProjectile : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_reflectee = null;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_reflector = null;

		public override TaskStatus OnUpdate()
		{
			ProjectileExt projectile = m_reflectee.Value.GetExtension<ProjectileExt>();
			if(projectile)
			{
				projectile.Reflect(m_reflector.Value);

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
