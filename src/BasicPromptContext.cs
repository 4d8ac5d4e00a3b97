/*
 * Opens the prompt popup with a serialized LocID at this position. The as-cast yields null if the
 * created popup is not a Prompt.
 */
using UnityEngine;
using Rewired;

namespace Landetor
{
	public class BasicPromptContext : PromptContext
	{
		[SerializeField]
		private LocID m_locID;

		public override void Activate(SimulationPlayer player) {
			mPrompt = Game.Instance.PopupManager.CreatePopup(m_promptPopup, m_locID, player.Avatar, transform.position, GetComponent<Entity>()) as Prompt;
		}
	}
}
