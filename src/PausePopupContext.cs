/*
 * Adds a close action with default id 55, the same id PeonAvatarControllerContext uses to open the
 * pause popup.
 */
using UnityEngine;
using Rewired;

namespace Landetor
{
	public class PausePopupContext : PopupContext
	{
		[Header("Secondary")]
		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		protected int m_closeAction = 55;

		public override void Tick(SimulationPlayer player) {
			base.Tick(player);

			if (player.Input.GetButtonDown(m_closeAction)) {
				mPopup.Close("");
			}
		}
	}
}
