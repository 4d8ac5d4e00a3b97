/*
 * Waits for the next key, button or axis on the popup's controllers and closes the popup with
 * "confirm" on the first hit.
 */
using UnityEngine;
using Rewired;

namespace Landetor
{
	public class InputPopupContext : PopupContext
	{
		public override void Tick(SimulationPlayer player) {
			base.Tick(player);

			// Polling is skipped on the frame cancel is pressed, because base.Tick closes the
			// popup with "cancel" then. Keyboard and mouse poll only buttons; other controllers
			// poll any element.
			if (!player.Input.GetButtonDown(m_cancelAction)) {
				InputPopup inputPopup = mPopup as InputPopup;
				
				foreach (Controller controller in inputPopup.Controllers) {
					switch (controller.type) {
						case ControllerType.Keyboard:
						case ControllerType.Mouse:
							inputPopup.PollingInfo = controller.PollForFirstButtonDown();
							break;
						default:
							inputPopup.PollingInfo = controller.PollForFirstElementDown();
							break;
					}

					if (inputPopup.PollingInfo.success) {
						inputPopup.Close("confirm");
						break;
					}
				}
			}
		}
	}
}
