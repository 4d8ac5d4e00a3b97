/*
 * Closes the Popup on this object when jump is pressed. Otherwise it keeps avatar control through
 * base.Tick.
 */
using UnityEngine;
using Rewired;

namespace Landetor
{
	public class BasicPopupContext : PeonAvatarControllerContext
	{
		private Popup mPopup;

		protected override void Awake() {
			mPopup = gameObject.GetComponent<Popup>();
		}

		public override void Tick(SimulationPlayer player) {
			if (player.Input.GetButtonDown("jump")) {
				Ok();
				return;
			}

			base.Tick(player);
		}

		public void Ok() {
			mPopup.Close("");
		}
	}
}
