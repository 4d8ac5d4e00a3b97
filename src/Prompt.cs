using UnityEngine;
using UnityEngine.EventSystems;

namespace Landetor
{
	/// <summary>
	/// Interaction prompt shown over an interactable while a PromptContext is active. Its data is
	/// the text (a LocID) or the interactable entity, whose name (its item's, for an item) it then
	/// shows. The prompt's button is selected on open, so the context's interact presses reach it;
	/// clicking it prompts the followed entity's InteractableExt on behalf of the owner.
	/// </summary>
	public class Prompt : Popup
	{
		[SerializeField]
		private LocalizedText m_text;

		[SerializeField]
		private UIButton m_button;

		public override void Initialize(object data, Entity owner)
		{
			base.Initialize(data, owner);

			if (m_text != null)
			{
				LocID locID = data as LocID;
				Entity entity = data as Entity;
				if (locID != null)
				{
					m_text.LocID = locID;
				}
				else if (entity != null)
				{
					// An item on the floor is named by its item data, other entities by their own.
					ItemExt item = entity.GetExtension<ItemExt>();
					EntityData named = item != null && item.Data != null ? item.Data : entity.Data;
					if (named != null)
					{
						m_text.LocID = named.DisplayName;
					}
				}
			}

			if (m_button != null)
			{
				m_button.OnClicked.AddListener(OnClicked);
				if (EventSystem.current != null)
				{
					EventSystem.current.SetSelectedGameObject(m_button.gameObject);
				}
			}
		}

		private void OnClicked(UIButton button)
		{
			Entity target = mFollowing != null ? mFollowing : mData as Entity;
			if (target == null)
			{
				return;
			}

			InteractableExt interactable = target.GetExtension<InteractableExt>();
			if (interactable != null)
			{
				interactable.Prompt(mOwner, InteractableExt.PromptType.Primary);
			}
		}
	}
}
