/*
 * Action that starts a projectile seeking a target, then checks each update whether it has come
 * within m_distance. It fails on timeout, on a missing ProjectileExt, when the projectile is no
 * longer of Seek type, or when the target dies before it is reached. The alias picks the task
 * Action over System.Action, which the System import would make ambiguous.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Seek : Action
	{
		[RequiredField]
		[SerializeField]
		private SharedEntity m_projectile = null;

		[RequiredField]
		[SerializeField]
		private SharedEntity m_target = null;
			
		[SerializeField]
		public SharedFloat m_speed;

		[SerializeField]
		public SharedFloat m_distance = 0.5f;

		[SerializeField]
		private SharedFloat m_timeout = 10.0f;

		private float mTimer = 0.0f;

		public override void OnStart()
		{
			ProjectileExt projectileExt = m_projectile.Value.GetExtension<ProjectileExt>();
			if(projectileExt != null)
			{
				projectileExt.Seek(m_target.Value, m_speed.Value);
			}
		}

		public override TaskStatus OnUpdate()
		{
			ProjectileExt projectileExt = m_projectile.Value.GetExtension<ProjectileExt>();
			if(projectileExt == null)
			{
				return TaskStatus.Failure;
			}

			mTimer += Time.deltaTime;
			// A timeout of zero or less disables the check. With 10, the task fails on the first
			// update where the summed deltaTime reaches 10 seconds.
			if(m_timeout.Value > 0.0f && mTimer >= m_timeout.Value)
			{
				return TaskStatus.Failure;
			}

			if(projectileExt.Type != ProjectileExt.ProjectileType.Seek)
			{
				return TaskStatus.Failure;
			}

			float distance = Vector3.Distance(m_projectile.Value.Position, m_target.Value.Position);
			if(distance > m_distance.Value)
			{
				return m_target.Value.Alive ? TaskStatus.Running : TaskStatus.Failure;
			}

			return TaskStatus.Success;
		}

		public override void OnEnd()
		{
			// Resetting the timer here makes each new run count from zero.
			mTimer = 0.0f;
		}
	}
}
