/*
 * Provides base input for popups: confirm presses and releases the selected UI button, and cancel
 * closes the popup with "cancel". The context is active only while its popup is interactable.
 * Deactivate remembers the selected object and Activate restores it, so focus returns to where it
 * was.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;

namespace Landetor
{
	public class PopupContext : InputContext
	{
		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		protected int m_confirmAction = 35;

		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		protected int m_cancelAction = 33;

		[SerializeField]
		private GameObject m_selected;

		[SerializeField]
		private bool m_modal = false;

		protected Popup mPopup;

		public override bool Modal { get { return m_modal; } }
		
		protected override void Awake() {
			mPopup = GetComponent<Popup>();
		}

		protected override void Update() {
			// With no Popup on this object, the context stays active.
			Active = mPopup == null || mPopup.Interactable;
		}

		public override void Tick(SimulationPlayer player) {
			if (player.Input.GetButtonDown(m_confirmAction) && EventSystem.current.currentSelectedGameObject != null) {
				UIButton uiButton = EventSystem.current.currentSelectedGameObject.GetComponent<UIButton>();

				if (uiButton != null) {
					uiButton.DoPointerDown();
				}
			}

			// Press and release are handled on separate frames, like a pointer. A click happens
			// only if DoPointerUp returns true on release.
			if (player.Input.GetButtonUp(m_confirmAction) && EventSystem.current.currentSelectedGameObject != null) {
				UIButton uiButton = EventSystem.current.currentSelectedGameObject.GetComponent<UIButton>();

				if (uiButton != null && uiButton.DoPointerUp()) {
					uiButton.DoClick();
				}
			}

			if (player.Input.GetButtonDown(m_cancelAction) && mPopup != null) {
				mPopup.Close("cancel");
			}
		}

		public override void Activate(SimulationPlayer player) {
			base.Activate(player);

			if (mPopup != null) {
				mPopup.Activate();
			}

			// On first activation, the serialized m_selected value is used as the starting
			// selection.
			EventSystem.current.SetSelectedGameObject(m_selected, null);
		}

		public override void Deactivate(SimulationPlayer player) {
			base.Deactivate(player);

			m_selected = EventSystem.current.currentSelectedGameObject;

			if (mPopup != null) {
				mPopup.Deactivate();
			}
		}
	}
}
