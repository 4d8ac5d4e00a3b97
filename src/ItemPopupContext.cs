/*
 * Closes the Popup on this object when the ok or cancel action is pressed. Both action ids are 0
 * unless set in the inspector.
 */
using UnityEngine;
using Rewired;
using UnityEngine.Serialization;

namespace Landetor
{
	public class ItemPopupContext : InputContext
	{
		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		private int m_okAction;

		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		private int m_cancelAction;

		private Popup mPopup;
		/// <summary>
		/// The Popup is looked up on first access and then cached in mPopup.
		/// </summary>
		public Popup Popup { get { return mPopup ?? (mPopup = gameObject.GetComponent<Popup>()); } }

		public override void Tick(SimulationPlayer player) {
			if (
				player.Input.GetButtonDown(m_okAction) ||
				player.Input.GetButtonDown(m_cancelAction)
				) {
				Popup.Close("");
			}
		}
	}
}
