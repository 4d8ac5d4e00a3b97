/*
 * Creates the info popup without calling base.Activate, so OnClosed is never registered here.
 */
using UnityEngine;

namespace Landetor
{
	public class BasicInfoContext : InfoContext
	{
		public override void Activate(SimulationPlayer player) {
			m_info = Game.Instance.PopupManager.CreatePopup(m_infoPopup, m_locID, player.Avatar, transform.position, GetComponent<Entity>());
		}
	}
}
