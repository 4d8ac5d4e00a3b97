/*
 * Behavior-tree action that marks the configured achievement completed through the game's
 * achievement manager and always reports success.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class AchievementComplete : Action
	{
		[RequiredField]
		[SerializeField]
		private AchievementData m_achievement = null;

		public override TaskStatus OnUpdate()
		{
			Game.Instance.AchievementManager.SetCompleted(m_achievement, true);
			return TaskStatus.Success;
		}
	}
}
