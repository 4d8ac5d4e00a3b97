using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
	/// <summary>
	/// HUD potion slots of the player's avatar: one PotionSlotListItem per slot the avatar has
	/// (empty, full, or the active one) and the active potion's icon.
	/// </summary>
	public class PotionMeter : MonoBehaviour
	{
		[SerializeField]
		private List<PotionSlotListItem> m_slots = new List<PotionSlotListItem>();

		[SerializeField]
		private Image m_activeIcon = null;

		private InventoryExt mInventoryExt;
		private List<PotionSlotListItem.PotionState> mStates = new List<PotionSlotListItem.PotionState>();

		public void Initialize(Entity avatar)
		{
			mInventoryExt = avatar != null ? avatar.GetExtension<InventoryExt>() : null;
			// Forgets the shown states so every slot is set on the first refresh.
			mStates.Clear();
			Refresh();
		}

		public void Shutdown()
		{
			mInventoryExt = null;
			Refresh();
		}

		private void Update()
		{
			Refresh();
		}

		private void Refresh()
		{
			for (int i = 0; i < m_slots.Count; ++i)
			{
				PotionSlotListItem.PotionState state = GetState(i);
				// Slots are only told about changes, so their animators are not retriggered each
				// frame.
				if (i >= mStates.Count)
				{
					mStates.Add(state);
				}
				else if (mStates[i] == state)
				{
					continue;
				}
				mStates[i] = state;
				m_slots[i].SetState(state);
			}

			if (m_activeIcon != null)
			{
				EquipmentExt potion = mInventoryExt != null ? mInventoryExt.ActivePotion : null;
				m_activeIcon.enabled = potion != null && potion.Entity.Data != null;
				if (m_activeIcon.enabled)
				{
					m_activeIcon.sprite = potion.Entity.Data.Icon;
				}
			}
		}

		private PotionSlotListItem.PotionState GetState(int index)
		{
			if (mInventoryExt == null || index >= mInventoryExt.PotionSlotCount)
			{
				return PotionSlotListItem.PotionState.None;
			}

			if (mInventoryExt.GetEquipment(InventoryExt.slot_potion, index) == null)
			{
				return PotionSlotListItem.PotionState.Empty;
			}

			return index == mInventoryExt.ActivePotionIndex ? PotionSlotListItem.PotionState.Active : PotionSlotListItem.PotionState.Full;
		}
	}
}
