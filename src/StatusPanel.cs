/*
 * Grid of icons for an entity's status effects and equipment whose item hints overlap m_hint.
 * Initialize subscribes to the entity's gain and lose events, builds a pool of inactive copies of
 * m_template under the layout, and adds what the entity already holds. Rows are reused: adding
 * binds the first pooled item with no entity, and removing shuts one down. Only one row is kept
 * per ItemData. After each change CalculateSize switches between full and compact cells.
 * Initialize and Shutdown must be paired, since Shutdown unregisters from mEntity and destroys the
 * pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
	/*
		StatusPanel
	*/
	public class StatusPanel : MonoBehaviour
	{
		[SerializeField] private Vector2 m_cellSizeBelowThreshold = Vector2.zero;
		[SerializeField] private Vector2 m_cellSizeAboveThreshold = Vector2.zero;
		[SerializeField] private StatusPanelItem m_template = null;
        [SerializeField] private GridLayoutGroup m_layout = null;
        /// <summary>
        /// Only items whose hints share at least one flag with this mask are listed.
        /// </summary>
        [SerializeField, EnumFlags] private ItemData.ItemHint m_hint = 0;
        /// <summary>
        /// Fixed row count: once every pooled item is bound, further items are not shown.
        /// </summary>
        [SerializeField] private int m_preallocateCount = 20;
		[SerializeField] private int m_threshold = 10;

		Entity mEntity = null;

		List<StatusPanelItem> mListItems = new List<StatusPanelItem>();

		//--------------------------------------------------
		// Initialize:
		//--------------------------------------------------
		public void Initialize(Entity entity)
		{
			mEntity = entity;
			entity.RegisterEvent(EntityEvent.EventType.GainsStatusEffect, OnGainsStatusEffect);
			entity.RegisterEvent(EntityEvent.EventType.LosesStatusEffect, OnLosesStatusEffect);
			entity.RegisterEvent(EntityEvent.EventType.GainsEquipment, OnGainsEquipment);
			entity.RegisterEvent(EntityEvent.EventType.LosesEquipment, OnLosesEquipment);

			// Prealocate some items 
			m_template.gameObject.SetActive(false);
			// The template was deactivated first, so the clones are created inactive.
			for(int i = 0; i < m_preallocateCount; ++i)
			{
				var item = Instantiate(m_template, m_layout.transform);
				mListItems.Add(item);
			}

			// Check any status effects entity already has 
			var healthExt = entity.GetExtension<HealthExt>();
			// Effects and equipment the entity already had before subscribing are listed through
			// the same add path as new events.
			if (healthExt != null)
			{
				foreach (var status in healthExt.StatusEffects)
				{
					AddStatusEffect(status);
				}
			}

			var invExt = entity.GetExtension<InventoryExt>();
			if (invExt != null)
			{
				foreach (var equip in invExt.EquipmentSlots)
				{
					AddEquipment(equip.equipment);
				}
			}
		}
		//--------------------------------------------------
		// Shutdown:
		//--------------------------------------------------
		public void Shutdown()
		{
			// Relies on mEntity set by Initialize; calling Shutdown first would dereference null.
			mEntity.UnregisterEvent(EntityEvent.EventType.GainsStatusEffect, OnGainsStatusEffect);
			mEntity.UnregisterEvent(EntityEvent.EventType.LosesStatusEffect, OnLosesStatusEffect);
			mEntity.UnregisterEvent(EntityEvent.EventType.GainsEquipment, OnGainsEquipment);
			mEntity.UnregisterEvent(EntityEvent.EventType.LosesEquipment, OnLosesEquipment);
			mEntity = null;

			foreach (var item in mListItems)
			{
				// Pooled rows are shut down and destroyed, so the next Initialize builds a fresh
				// pool.
				item.Shutdown();
				Destroy(item.gameObject);
			}
			mListItems.Clear();
		}

        //--------------------------------------------------
        // Add List Item
        //--------------------------------------------------
        private void AddListItem(Entity entity)
		{
			// Check not already in the list
			var item = entity.Data as ItemData;
			// Items that are not ItemData, or share no hint with m_hint, are ignored. A second
			// entity with the same ItemData is skipped here, and RemoveListItem picks it up when
			// the first one goes.
			if (item != null && (item.Hint & m_hint) != 0)
			{
				foreach (var listItem in mListItems)
				{
					if (listItem.Entity != null && listItem.Entity.Data == item)
					{
						return;
					}
				}

				foreach (var listItem in mListItems)
				{
					if (listItem.Entity == null)
					{
						// The sort position comes after the leading run of items in the same or
						// higher groups. For example, with children Relic, Relic, Potion, a
						// Blessing uses the mask Relic|Blessing and gets 2. Items matching none of
						// these hints keep 0.
						int sortOrder = 0;
						if ((item.Hint & ItemData.ItemHint.Curse) > 0)
						{
                            if ((item.Hint & ItemData.ItemHint.Major) > 0)
                            {
                                sortOrder = FindFirstAvailableSlot(ItemData.ItemHint.Major);
                            }
                            else
                            {
                                sortOrder = FindFirstAvailableSlot(ItemData.ItemHint.Curse);
                            }
						}
						else if ((item.Hint & ItemData.ItemHint.Relic) > 0)
						{
							sortOrder = FindFirstAvailableSlot(ItemData.ItemHint.Relic);
						}
						else if ((item.Hint & ItemData.ItemHint.Blessing) > 0)
						{
							sortOrder = FindFirstAvailableSlot(ItemData.ItemHint.Relic | ItemData.ItemHint.Blessing);
						}
						else if ((item.Hint & ItemData.ItemHint.Potion) > 0)
						{
							sortOrder = FindFirstAvailableSlot(ItemData.ItemHint.Potion | ItemData.ItemHint.Relic | ItemData.ItemHint.Blessing);
						}
						else if ((item.Hint & ItemData.ItemHint.Misc) > 0)
						{
							sortOrder = FindFirstAvailableSlot(ItemData.ItemHint.Potion | ItemData.ItemHint.Relic | ItemData.ItemHint.Blessing | ItemData.ItemHint.Misc);
						}
						// Only the first free pooled row is used. If none is free, the item is
						// dropped, but the size is still recalculated.
						listItem.Initialize(entity, sortOrder);
						break;
					}
				}
				CalculateSize(); 
            }
		}

        //--------------------------------------------------
        // Remove List Item:
        //--------------------------------------------------
        private void RemoveListItem(Entity entity)
		{
			// Find the matching item in the list
			var item = entity.Data as ItemData;
			if (item != null)
			{
				// Shuts down the first row showing this ItemData, even if it was bound to another
				// entity with the same data.
				foreach (var listItem in mListItems)
				{
					if (listItem.Entity != null && listItem.Entity.Data == item)
					{
						listItem.Shutdown();
						break;
					}
				}
				// Another held instance of the same item takes the freed slot.
				var remaining = FindOtherInstance(item, entity);
				if (remaining != null)
				{
					AddListItem(remaining);
				}
				CalculateSize(); 
            }
		}

		//--------------------------------------------------
		// Find Other Instance:
		//--------------------------------------------------
		private Entity FindOtherInstance(ItemData item, Entity removed)
		{
			// After Shutdown there is no entity to search, so no replacement is added.
			if (mEntity == null)
			{
				return null;
			}
			var healthExt = mEntity.GetExtension<HealthExt>();
			if (healthExt != null)
			{
				foreach (var status in healthExt.StatusEffects)
				{
					// Status effects are checked before equipment. A candidate must be shown in
					// UI, not the removed entity, and carry the same ItemData; a status effect
					// must also not be Complete.
					if (status != null && status.ShowInUI && !status.Complete && status.Entity != null && status.Entity != removed && status.Entity.Data == item)
					{
						return status.Entity;
					}
				}
			}
			var invExt = mEntity.GetExtension<InventoryExt>();
			if (invExt != null)
			{
				foreach (var equip in invExt.EquipmentSlots)
				{
					var ext = equip.equipment;
					if (ext != null && ext.ShowInUI && ext.Entity != null && ext.Entity != removed && ext.Entity.Data == item)
					{
						return ext.Entity;
					}
				}
			}
			return null;
		}

        //--------------------------------------------------
        // Add status effect: 
        //--------------------------------------------------
        private void AddStatusEffect(StatusEffectExt statusEffect)
		{
			// Only ShowInUI effects reach the list, on both the add and remove paths.
			if (statusEffect != null && statusEffect.ShowInUI)
			{
				AddListItem(statusEffect.Entity);
			}
		}
        //--------------------------------------------------
        // Remove Status Effect:
        //--------------------------------------------------
        private void RemoveStatusEffect(StatusEffectExt statusEffect)
        {
			if (statusEffect != null && statusEffect.ShowInUI)
			{
				RemoveListItem(statusEffect.Entity);
			}
        }

        //--------------------------------------------------
        // On Gains Status Effect:
        //--------------------------------------------------
        private void OnGainsStatusEffect(Entity target, EntityEvent entityEvent)
		{
			var gainData = (EntityEvent.GainsStatusEffect)entityEvent;
			// The event's status entity is expected to carry a StatusEffectExt; a null result is
			// ignored downstream.
			var statusExt = gainData.StatusEffect.GetExtension<StatusEffectExt>();
			AddStatusEffect(statusExt);
		}
        //--------------------------------------------------
        // On Loses Status Effect:
        //--------------------------------------------------
        private void OnLosesStatusEffect(Entity target, EntityEvent entityEvent)
		{
			var gainData = (EntityEvent.LosesStatusEffect)entityEvent;
			var statusExt = gainData.StatusEffect.GetExtension<StatusEffectExt>();
			RemoveStatusEffect(statusExt);
		}

        //--------------------------------------------------
        // Add Equipment:
        //--------------------------------------------------
        private void AddEquipment(EquipmentExt equipment)
        {
			if (equipment != null && equipment.ShowInUI)
			{
				AddListItem(equipment.Entity);
			}
        }
        //--------------------------------------------------
        // Remove Equipment:
        //--------------------------------------------------
        private void RemoveEquipment(EquipmentExt equipment)
        {
			if (equipment != null && equipment.ShowInUI)
			{
				RemoveListItem(equipment.Entity);
			}
		}
		//--------------------------------------------------
		// On Gains Equipment:
		//--------------------------------------------------
		private void OnGainsEquipment(Entity target, EntityEvent entityEvent)
		{
			var gainData = (EntityEvent.GainsEquipment)entityEvent;
			// A null EquipmentExt is ignored by AddEquipment.
			var equipExt = gainData.Equipment.GetExtension<EquipmentExt>();
			AddEquipment(equipExt);
		}
        //--------------------------------------------------
        // On Loses Equipment:
        //--------------------------------------------------
        private void OnLosesEquipment(Entity target, EntityEvent entityEvent)
		{
			var gainData = (EntityEvent.LosesEquipment)entityEvent;
			var equipExt = gainData.Equipment.GetExtension<EquipmentExt>();
			RemoveEquipment(equipExt); 
        }
		//--------------------------------------------------
		// Find First Available Slot:
		//--------------------------------------------------
		private int FindFirstAvailableSlot(ItemData.ItemHint hint)
		{
			// Returns the index of the first layout child that is empty or shares no flag with
			// hint, or 0 when every child matches. Assumes each child has a StatusPanelItem whose
			// non-null Data is ItemData.
			for (int i = 0; i < m_layout.transform.childCount; ++i)
			{
				var child = m_layout.transform.GetChild(i);
				var childItem = child.GetComponent<StatusPanelItem>();
				if (childItem.Data == null)
				{
					return i;
				}

				var childItemData = childItem.Data as ItemData;
				if ((childItemData.Hint & hint) == 0)
				{
					return i;
				}
			}

			return 0;
		}

		//--------------------------------------------------
		// Calculate Size:
		//--------------------------------------------------
		private void CalculateSize()
		{
			if(m_layout == null)
			{
				return;
			}

			// Counts pooled rows bound to an entity, not layout children.
			int count = 0;
			foreach(var item in mListItems)
			{
				count += item.Entity != null ? 1 : 0;
			}

			// The cells shrink only when the shown count is strictly greater than m_threshold.
			// With the default 10, the eleventh item switches every item to Compact.
			m_layout.cellSize = count > m_threshold ? m_cellSizeAboveThreshold : m_cellSizeBelowThreshold;

			foreach(var item in mListItems)
			{
				item.SetSize(count > m_threshold ? StatusPanelItem.SizeType.Compact : StatusPanelItem.SizeType.Full);
			}
		}
	}
}
