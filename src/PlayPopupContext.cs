/*
 * Adds a delete action to the play popup and clears the selected button's Selected flag on
 * activation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;

namespace Landetor
{
	public class PlayPopupContext : PopupContext
	{
		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		protected int m_deleteAction = 58;

		public override void Tick(SimulationPlayer player) {
			PlayPopup playPopup = mPopup as PlayPopup;

			// Runs before base.Tick. When a UIButton is selected and PlayPopup.Delete returns
			// true, that button's Selected flag is set.
			if (player.Input.GetButtonDown(m_deleteAction) && EventSystem.current.currentSelectedGameObject != null) {
				UIButton uiButton = EventSystem.current.currentSelectedGameObject.GetComponent<UIButton>();

				if (uiButton != null && playPopup.Delete()) {
					uiButton.Selected = true;
				}
			}

			base.Tick(player);
		}

		public override void Activate(SimulationPlayer player) {
			base.Activate(player);

			// base.Activate has just restored the selection, so this clears the flag on that
			// restored button.
			if (EventSystem.current.currentSelectedGameObject != null) {
				UIButton uiButton = EventSystem.current.currentSelectedGameObject.GetComponent<UIButton>();

				if (uiButton != null) {
					uiButton.Selected = false;
				}
			}
		}
	}
}
