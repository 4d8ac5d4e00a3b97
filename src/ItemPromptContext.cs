/*
 * Opens the prompt popup, passing this object's Entity both as the popup data and as its entity.
 */
using UnityEngine;
using Rewired;

namespace Landetor
{
	public class ItemPromptContext : PromptContext
	{
		public override void Activate(SimulationPlayer player) {
			Entity entity = GetComponent<Entity>();

			mPrompt = Game.Instance.PopupManager.CreatePopup(m_promptPopup, entity, player.Avatar, transform.position, entity) as Prompt;
		}
	}
}
