/*
 * Adds a second close action, checked after PopupContext's confirm and cancel handling in the same
 * frame.
 */
using UnityEngine;
using Rewired;

namespace Landetor
{
	public class BlueprintPopupContext : PopupContext
	{
		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		protected int m_confirmActionSecondary = 58;

		public override void Tick(SimulationPlayer player) {
			base.Tick(player);

			if (player.Input.GetButtonDown(m_confirmActionSecondary)) {
				mPopup.Close("");
			}
		}
	}
}
