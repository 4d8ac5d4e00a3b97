/*
 * Shows a two-button prompt and routes input to it. The primary and secondary actions press and
 * release the prompt's buttons, cancel ends the interaction, and any other input falls through to
 * base.Tick. The Closed event nulls mPrompt, which turns off the button branches and stops
 * Deactivate from closing the prompt twice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;

namespace Landetor
{
	public class MultiPromptContext : PeonAvatarControllerContext
	{
		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		private int m_interactPrimaryAction = 58;

		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		private int m_interactSecondaryAction = 59;

		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		private int m_cancelAction = 33;

		[SerializeField]
		protected MultiPrompt m_promptPopup;

		[SerializeField]
		private LocID m_primaryLocID;
		[SerializeField]
		private LocID m_secondaryLocID;

		protected MultiPrompt mPrompt;

		/// <summary>
		/// Only one case runs per frame, in this order, so a primary press wins over secondary and
		/// cancel. A click fires only when DoPointerUp returns true on release.
		/// </summary>
		public override void Tick(SimulationPlayer player) {
			if (mPrompt != null && player.Input.GetButtonDown(m_interactPrimaryAction)) {
				mPrompt.ButtonPrimary.DoPointerDown();
			}
			else if (mPrompt != null && player.Input.GetButtonUp(m_interactPrimaryAction) && mPrompt.ButtonPrimary.DoPointerUp()) {
				mPrompt.ButtonPrimary.DoClick();
			}
			else if (mPrompt != null && player.Input.GetButtonDown(m_interactSecondaryAction)) {
				mPrompt.ButtonSecondary.DoPointerDown();
			}
			else if (mPrompt != null && player.Input.GetButtonUp(m_interactSecondaryAction) && mPrompt.ButtonSecondary.DoPointerUp()) {
				mPrompt.ButtonSecondary.DoClick();
			}
			else if (player.Input.GetButtonDown(m_cancelAction)) {
				Entity entity = GetComponent<Entity>();
				InteractableExt interactableExt = entity.GetExtension<InteractableExt>();

				// If the entity has an InteractableExt, it is told to uninteract instead of this
				// context removing itself.
				if (interactableExt != null) {
					interactableExt.Interact(player.Avatar, InteractableExt.InteractionState.Uninteract);
				}
				else {
					Game.Instance.InputSystem.RemoveContext(player.ID, this);
				}
			}
			else {
				base.Tick(player);
			}
		}

		public override void Activate(SimulationPlayer player) {
			base.Activate(player);

			Entity entity = GetComponent<Entity>();

			mPrompt = Game.Instance.PopupManager.CreatePopup(m_promptPopup, new KeyValuePair<LocID, LocID>(m_primaryLocID, m_secondaryLocID), player.Avatar, transform.position, entity) as MultiPrompt;
			mPrompt.RegisterEvent(UIEvent.EventType.Closed, OnClosed);
		}

		public override void Deactivate(SimulationPlayer player) {
			base.Deactivate(player);

			if (mPrompt != null) {
				mPrompt.Close("");
			}
		}

		private void OnClosed(UIEvent uiEvent) {
			mPrompt = null;
		}
	}
}
