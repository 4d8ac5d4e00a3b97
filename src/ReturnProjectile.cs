/*
 * Action that calls Return on the target's ProjectileExt and succeeds, or fails when the target
 * has no ProjectileExt.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class ReturnProjectile : Action
	{
		[SerializeField]
		private SharedEntity m_target = null;

		public override TaskStatus OnUpdate()
		{
			ProjectileExt projectile = m_target.Value.GetExtension<ProjectileExt>();
			if(projectile != null)
			{
				projectile.Return();

				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
