/*
 * Lets the avatar pick up the item on this object into one of three bottle slots while a popup is
 * shown. Until a slot is chosen, normal avatar control continues through base.Tick.
 */
using UnityEngine;
using Rewired;

namespace Landetor
{
	public class AbilityPickUpContext : PeonAvatarControllerContext
	{
		[SerializeField]
		private Popup m_popup = null;

		private Popup m_popupInstance = null;

		/// <summary>
		/// Uses GetButton, which is true while held and not only on the press. It checks slot_1,
		/// then slot_2, then slot_3, so if several are held the lowest wins. After pickup the
		/// context removes itself and skips avatar control for that frame.
		/// </summary>
		public override void Tick(SimulationPlayer player) {
			ItemExt itemExt = gameObject.GetComponent<ItemExt>();

			if (itemExt != null) {
				if (player.Input.GetButton("slot_1")) {
					itemExt.Pickup(player.Avatar, false, "bottle_1");
					Game.Instance.InputSystem.RemoveContext(player.ID, this);

					return;
				}

				if (player.Input.GetButton("slot_2")) {
					itemExt.Pickup(player.Avatar, false, "bottle_2");
					Game.Instance.InputSystem.RemoveContext(player.ID, this);

					return;
				}

				if (player.Input.GetButton("slot_3")) {
					itemExt.Pickup(player.Avatar, false, "bottle_3");
					Game.Instance.InputSystem.RemoveContext(player.ID, this);

					return;
				}
			}

			base.Tick(player);
		}

		public override void Activate(SimulationPlayer player) {
			base.Activate(player);
			m_popupInstance = Game.Instance.PopupManager.CreatePopup(m_popup, null, player.Avatar, transform.position, null);
		}

		public override void Deactivate(SimulationPlayer player) {
			base.Deactivate(player);
			m_popupInstance.Close("");
		}
	}
}
