/*
 * Sends an entity's mover to a target point. The point is worked out once in OnStart from an
 * entity, a position, or a direction, then offset and, by default, flattened on Y. Without the
 * run-until-reached flag the task succeeds on its first update. With it, the task stays Running
 * until the mover reports the target reached, or until the timeout runs out.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;


namespace Landetor
{
	[TaskCategory("Landetor")]
	public class Move : Action
	{
		[SerializeField]
		private SharedEntity m_mover;

		[SerializeField]
		private TargetData m_target;

		[SerializeField]
		private SharedVector3 m_offset;

		[SerializeField]
		private SharedBool m_flattenY = true;

		[SerializeField]
		private SharedBool m_runUntilReached;

		[SerializeField]
		private SharedFloat m_timeout;

		/// <summary>
		/// Seconds spent waiting in this run. OnEnd sets it back to zero so each run starts its
		/// timeout afresh.
		/// </summary>
		private float mTimer;
		/// <summary>
		/// Set in OnStart and used again in OnUpdate to give the mover its target back if that
		/// target has been cleared.
		/// </summary>
		private Vector3 mFinalTarget;
		
		public override void OnStart()
		{
			switch (m_target.type)
			{
			case TargetData.TargetType.Entity:
				if (m_target.target.Value != null)
				{
					mFinalTarget = m_target.target.Value.transform.position;
				}
				break;

			case TargetData.TargetType.Position:
				mFinalTarget = m_target.position.Value;
				break;

			case TargetData.TargetType.LocalDirection:
				mFinalTarget = m_mover.Value.transform.TransformPoint(m_target.direction.Value);
				break;

			case TargetData.TargetType.GlobalDirection:
				mFinalTarget = m_mover.Value.transform.position + m_target.direction.Value;
				break;
			}
			mFinalTarget += m_offset.Value;

			if (m_flattenY.Value)
			{
				mFinalTarget = mFinalTarget.Flatten(Axis.Y);
			}

			var mover = m_mover.Value.GetExtension<MoverExt>();
			if (mover != null)
			{
				// The reached flag is cleared before the new target is set, so an old arrival
				// cannot end this run at once.
				mover.TargetReached = false;
				mover.MoveTarget = mFinalTarget;
			}
		}

		public override void OnEnd()
		{
			mTimer = 0.0f;
		}

		public override TaskStatus OnUpdate()
		{
			var mover = m_mover.Value.GetExtension<MoverExt>();
			if (mover != null)
			{
				if (m_runUntilReached.Value && mover.TargetReached == false)
				{
					// If something cleared the mover's target while the task was running, the same
					// final target is given again instead of stopping.
					if (mover.MoveTarget == null)
					{
						mover.MoveTarget = mFinalTarget;
					}

					mTimer += Time.deltaTime;
					// A timeout of zero or less means wait forever. With a timeout of 3 and
					// 0.5-second frames, the sixth update stops the mover and returns Success.
					if (m_timeout.Value > 0.0f && mTimer >= m_timeout.Value)
					{
						mover.Clear();
						return TaskStatus.Success;
					}
					return TaskStatus.Running;
				}
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
