/*
 * Shows an info popup while avatar control continues. The bomb action removes the context, and
 * Deactivate then closes the popup if it is still open.
 */
using UnityEngine;
using Rewired;

namespace Landetor
{
	public class InfoContext : PeonAvatarControllerContext
	{
		[SerializeField]
		protected Popup m_infoPopup;

		[SerializeField]
		protected LocID m_locID;

		public LocID LocID { get { return m_locID; } set { m_locID = value; } }

		protected Popup m_info;

		public override void Tick(SimulationPlayer player) {
			// Returns before base.Tick so this press is not also handled by avatar control.
			if (player.Input.GetButtonDown("bomb")) {
				Game.Instance.InputSystem.RemoveContext(player.ID, this);

				return;
			}

			base.Tick(player);
		}

		public override void Activate(SimulationPlayer player) {
			base.Activate(player);

			m_info = Game.Instance.PopupManager.CreatePopup(m_infoPopup, m_locID, player.Avatar, transform.position, GetComponent<Entity>());
			m_info.RegisterEvent(UIEvent.EventType.Closed, OnClosed);
		}

		public override void Deactivate(SimulationPlayer player) {
			base.Deactivate(player);

			if (m_info != null) {
				m_info.Close("");
			}
		}

		/// <summary>
		/// Clears the reference when the popup closes some other way, so Deactivate does not close
		/// it a second time.
		/// </summary>
		private void OnClosed(UIEvent uiEvent) {
			m_info = null;
		}
	}
}
