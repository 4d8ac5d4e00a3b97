/*
 * Shows the boss health bar for the target, at a level read from an upgrade, and can also start
 * the boss timer for it.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor {
	[TaskCategory("Landetor")]
	public class ShowBossHP : Action {
		[RequiredField]
		[SerializeField]
		SharedEntity
		    m_target;

		[SerializeField]
		SharedBool
		    m_timed = true;

		[UpgradeKey]
		[SerializeField]
		SharedString
		    m_levelUpgrade;

		public override TaskStatus OnUpdate() {
			int level = 0;
			// The level is read from the upgrade only in Story mode. Otherwise it stays 0.
			if ( Game.Instance.Mode == Game.GameMode.Story ) {
				level = GameData.Instance.GetUpgradeValue(m_levelUpgrade.Value);
			}

			// The timer starts only after the bar has initialized. The task fails if
			// initialization is refused.
			if ( Game.Instance.Hud.ResourcePanel.BossHPBar.Initialize(m_target.Value, level) ) {
				if ( m_timed.Value ) {
					Game.Instance.Hud.ResourcePanel.TimerPanel.StartBossTimer(m_target.Value);
				}
				return TaskStatus.Success;
			}

			return TaskStatus.Failure;
		}
	}
}
