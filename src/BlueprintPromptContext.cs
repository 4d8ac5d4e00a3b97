/*
 * Opens the prompt popup with a serialized LocID at this object's position, tied to its Entity.
 * The as-cast gives null for a popup that is not a Prompt.
 */
using UnityEngine;
using Rewired;
using UnityEngine.EventSystems;

namespace Landetor
{
	public class BlueprintPromptContext : PromptContext
	{
		[SerializeField]
		private LocID m_locID;

		public override void Activate(SimulationPlayer player) {
			Entity entity = GetComponent<Entity>();

			mPrompt = Game.Instance.PopupManager.CreatePopup(m_promptPopup, m_locID, player.Avatar, transform.position, GetComponent<Entity>()) as Prompt;
		}
	}
}
