/*
 * Prices an entity in resources, health, curses or upgrade levels, and can check, debit or refund
 * those prices on another entity. The cost list comes from the entity's item data when item costs
 * are enabled and an ItemExt with data exists. Otherwise it comes from a runtime list that Setup
 * builds from the serialized costs plus one weighted pick. Every cost amount goes through the
 * zone's GetModifiedCost and then the ResourceManager's, each of which may also swap the
 * ResourceData, before CanAfford, Debit, Credit or IsZeroCost act on it. Process opens a price
 * popup after a short delay, driven by the decorator behavior and by comparing the base and
 * modified cost hashes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Landetor
{
	public class CostExt : Extension
	{
		// Types

		public enum CostType
		{
			Free,
			Purchase,
			Unlock,
			Alternate
		}

		public enum DecoratorBehaviorType
		{
			Show,
			Hide,
			Auto
		}

		// Members

		[Restorable][SerializeField][Range(0f, 5)]
		private float						m_costMultiplier = 1.0f;
		[Restorable][SerializeField]
		private CostType					m_type;
		[Restorable][SerializeField]
		private DecoratorBehaviorType		m_decoratorBehavior;
		[Restorable][SerializeField]
		private bool						m_useItemCosts = true;
		[SerializeField][CostModifierKey]
		private List<string>				m_costModifierKeys = new List<string>();
		/// <summary>
		/// Fixed serialized costs. Setup passes them to the runtime list together with one entry
		/// drawn from m_weightedCosts.
		/// </summary>
		[SerializeField]
		private List<ResourceManager.Resource>			m_costs = new List<ResourceManager.Resource>();
		[SerializeField]
		private List<ResourceManager.WeightedResource>	m_weightedCosts = new List<ResourceManager.WeightedResource>();

		/// <summary>
		/// Seconds counted toward opening the price popup. It only grows while no popup is open and
		/// the show condition holds.
		/// </summary>
		[Restorable]
		private float						mPricePopupTimer;
		[Restorable]
		private Popup						mPricePopup;
		
		// Properties

		[BehaviorProperty]
		public CostType						Type { get { return m_type; } set { m_type = value; } }
		/// <summary>
		/// The getter clamps to 0..5, but the setter stores the value unclamped.
		/// </summary>
		[BehaviorProperty]
		public float						CostMultiplier { get { return Mathf.Clamp(m_costMultiplier, 0, 5); } set { m_costMultiplier = value; } }
		[BehaviorProperty]
		public DecoratorBehaviorType		DecoratorBehavior { get { return m_decoratorBehavior; } set { m_decoratorBehavior = value; } }
		[BehaviorProperty]
		public bool							UseItemCosts { get { return m_useItemCosts; } set { m_useItemCosts = value; } }

		/// <summary>
		/// Runtime modifier keys and costs, filled in Setup. Costs returns mCosts only when item
		/// costs are unused or unavailable.
		/// </summary>
		public List<string>					CostModifierKeys { get; } = new List<string>();
		private List<ResourceManager.Resource>				mCosts = new List<ResourceManager.Resource>();

		/// <summary>
		/// A Free type is free whatever its costs. Otherwise IsFree asks IsZeroCost whether the
		/// modified, multiplied costs total zero.
		/// </summary>
		[BehaviorProperty]
		public bool							IsFree { get { return (m_type == CostType.Free) || IsZeroCost(Costs, CostMultiplier, CostModifierKeys); } }
		[BehaviorProperty]
		public string						CostString { get { return ResourceManager.ToString(Costs, CostMultiplier, CostModifierKeys, CostModifierKeys); } }
		[BehaviorProperty]
		public bool							HasUpgradeCosts
		{
			get
			{
				foreach (ResourceManager.Resource cost in Costs)
					if (cost.Data.Type == ResourceData.ResourceType.Upgrade)
						return true;

				return false;
			}
		}
		
		/// <summary>
		/// Returns the ItemExt data's list for the current CostType when UseItemCosts is on and the
		/// item and its data exist, otherwise mCosts. AddCost and ClearCosts then have no effect on
		/// what is charged.
		/// </summary>
		public List<ResourceManager.Resource>	Costs
		{
			get
			{
				if (m_useItemCosts)
				{
					ItemExt item = Entity.GetExtension<ItemExt>();
					if ((item != null) && (item.Data != null))
						return item.Data.GetCosts(m_type);
				}

				return mCosts;
			}
		}

		// Static interface

		public static bool CanAfford(Entity entity, List<ResourceManager.Resource> costs, float multiplier, List<string> modifierKeys)
		{
			// Returns false at the first Resource or Upgrade entry that cannot be met, and true
			// otherwise, including for an empty list. Health and curse entries never block.
			InventoryExt inventory = entity.GetExtension<InventoryExt>();
			HealthExt health = entity.GetExtension<HealthExt>();
			// Health and curse entries never block, and neither do entries of any other type.
			foreach (ResourceManager.Resource cost in costs)
			{
				ResourceData data = cost.Data;
				// Zone modifier first, then the global modifier, then the multiplier floored. For
				// example, an amount of 10 left at 10 by both modifiers with a multiplier of 0.35
				// becomes floor(3.5) = 3.
				int resourceCost = Game.Instance.Simulation.Zone.Data.GetModifiedCost(ref data, cost.Amount, modifierKeys);
				resourceCost = Game.Instance.ResourceManager.GetModifiedCost(ref data, resourceCost, modifierKeys);
				resourceCost = Mathf.FloorToInt(resourceCost * multiplier);

				if (data.Type == ResourceData.ResourceType.Resource)
				{
					// A Resource entry needs an InventoryExt that accepts the negative change.
					// Without an inventory the entity cannot afford it.
					if ((inventory != null) && (inventory.CanChangeResource(data, -resourceCost, modifierKeys)))
						continue;

					return false;
				}
				else if (data.Type == ResourceData.ResourceType.Health)
				{
					// Never blocks, so that player is not locked out from fight
					continue;
				}
				else if (data.Type == ResourceData.ResourceType.Upgrade)
				{
					// Upgrade entries compare the stored upgrade level with the raw Amount, not
					// with the modified, multiplied cost.
					if (GameData.Instance.GetUpgradeValue(data.Name) >= cost.Amount)
						continue;

					return false;
				}
				else if ((data.Type == ResourceData.ResourceType.MinorCurse) || (data.Type == ResourceData.ResourceType.MajorCurse))
				{
					// Never blocks, so that player is not locked out from items that curse you
					continue;
				}			
			}

			return true;
		}

		/// <summary>
		/// With allowPartial the CanAfford check is skipped and every entry is applied as far as
		/// the extensions allow. Otherwise nothing is debited unless the whole list is affordable.
		/// Upgrade entries are checked but never deducted.
		/// </summary>
		public static bool Debit(Entity entity, Entity source, List<ResourceManager.Resource> costs, bool allowPartial, float multiplier, List<string> modifierKeys)
		{
			if (allowPartial || CanAfford(entity, costs, multiplier, modifierKeys))
			{
				InventoryExt inventory = entity.GetExtension<InventoryExt>();
				HealthExt health = entity.GetExtension<HealthExt>();
				foreach (ResourceManager.Resource cost in costs)
				{
					ResourceData data = cost.Data;
					int resourceCost = Game.Instance.Simulation.Zone.Data.GetModifiedCost(ref data, cost.Amount, modifierKeys);
					resourceCost = Game.Instance.ResourceManager.GetModifiedCost(ref data, resourceCost, modifierKeys);
					resourceCost = Mathf.FloorToInt(resourceCost * multiplier);

					if (data.Type == ResourceData.ResourceType.Resource)
					{
						if (inventory != null)
							inventory.ChangeResource(data, -resourceCost, modifierKeys, source: source);
					}
					else if (data.Type == ResourceData.ResourceType.Health)
					{
						int delta;
						// Applies the cost as direct damage to the entity itself. The damage popup
						// appears only when ChangeHP reports Success, and it shows the actual
						// delta.
						if ((health != null) && (health.ChangeHP(entity, entity, HealthExt.DamageType.Direct, true, -resourceCost, out delta) == HealthExt.ChangeHPResult.Success))
						{
							Popup popup = Resources.Load<Popup>("UI/Popups/Damage/DamagePopup");
							Game.Instance.PopupManager.CreatePopup(popup, new DamagePopup.DamageData(false, delta, HealthExt.DamageType.Direct, DamagePopup.HintType.Auto, source), Entity.kNone, entity.Position);
						}
					}
					else if ((data.Type == ResourceData.ResourceType.MinorCurse) || (data.Type == ResourceData.ResourceType.MajorCurse))
					{
						// Adds one random curse per unit of cost, so a zero or negative cost adds
						// none. A minor curse cost adds Minor curses and a major one Major curses.
						if (health != null)
							for (int i = 0; i < resourceCost; i++)
								health.AddRandomCurse((data.Type == ResourceData.ResourceType.MinorCurse) ? HealthExt.CurseType.Minor : HealthExt.CurseType.Major, source);
					}
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Mirror of Debit with positive amounts, and no multiplier is applied. Health entries
		/// heal, and curse entries remove one random curse of the matching kind per unit.
		/// </summary>
		public static void Credit(Entity entity, Entity source, List<ResourceManager.Resource> costs, List<string> modifierKeys)
		{
			InventoryExt inventory = entity.GetExtension<InventoryExt>();
			HealthExt health = entity.GetExtension<HealthExt>();
			foreach (ResourceManager.Resource cost in costs)
			{
				ResourceData data = cost.Data;
				int resourceCost = Game.Instance.Simulation.Zone.Data.GetModifiedCost(ref data, cost.Amount, modifierKeys);
				resourceCost = Game.Instance.ResourceManager.GetModifiedCost(ref data, resourceCost, modifierKeys);

				if (data.Type == ResourceData.ResourceType.Resource)
				{
					if (inventory != null)
						inventory.ChangeResource(data, resourceCost, modifierKeys, source: source);
				}
				else if (data.Type == ResourceData.ResourceType.Health)
				{
					int delta;
					if ((health != null) && (health.ChangeHP(entity, entity, HealthExt.DamageType.Direct, false, resourceCost, out delta) == HealthExt.ChangeHPResult.Success))
					{
						Popup popup = Resources.Load<Popup>("UI/Popups/Damage/DamagePopup");
						Game.Instance.PopupManager.CreatePopup(popup, new DamagePopup.DamageData(false, delta, HealthExt.DamageType.Direct, DamagePopup.HintType.Auto, source), Entity.kNone, entity.Position);
					}
				}
				else if ((data.Type == ResourceData.ResourceType.MinorCurse) || (data.Type == ResourceData.ResourceType.MajorCurse))
				{
					if (health != null)
						for (int i = 0; i < resourceCost; i++)
							health.RemoveRandomCurse((data.Type == ResourceData.ResourceType.MinorCurse) ? HealthExt.CurseType.Minor : HealthExt.CurseType.Major, out Entity anyEntity);
				}
			}
		}

		/// <summary>
		/// Sums floored, multiplied costs for resource, health and curse entries, and raw amounts
		/// for upgrades. For example, a Resource cost of 3 with multiplier 0.2 adds floor(0.6) = 0,
		/// so the list counts as zero. An empty list returns true.
		/// </summary>
		public static bool IsZeroCost(List<ResourceManager.Resource> costs, float multiplier, List<string> modifierKeys)
		{
			int cost = 0;
			foreach (ResourceManager.Resource c in costs)
			{
				ResourceData data = c.Data;
				int resourceCost = Game.Instance.Simulation.Zone.Data.GetModifiedCost(ref data, c.Amount, modifierKeys);
				resourceCost = Game.Instance.ResourceManager.GetModifiedCost(ref data, resourceCost, modifierKeys);

				if (data.Type == ResourceData.ResourceType.Resource || data.Type == ResourceData.ResourceType.Health || data.Type == ResourceData.ResourceType.MinorCurse || data.Type == ResourceData.ResourceType.MajorCurse)
					cost += Mathf.FloorToInt(resourceCost * multiplier);

				if (data.Type == ResourceData.ResourceType.Upgrade)
					cost += c.Amount;
			}

			return cost == 0;
		}
		
		// Protocol

		public override void				Initialize()
		{
			// Any data change on the entity closes the open price popup, so it can reopen for the
			// new costs.
			Entity.RegisterEvent(EntityEvent.EventType.DataChange, OnDataChange);
		}

        public override void				Setup()
        {
			// Rand.GetWeightedElement adds its chosen entry only when it reports success, so an
			// empty weighted list adds nothing.
			m_costModifierKeys.CopyTo(CostModifierKeys);
			m_costs.CopyTo(mCosts);

			ResourceManager.WeightedResource selectedCost;
			if (Rand.GetWeightedElement(m_weightedCosts, out selectedCost))
				mCosts.Add(selectedCost.resource);
        }

		public override void				Shutdown()
		{
			ClosePopup();
		}

		public override void				Process()
		{
			// Show/Hide popup
			if (mPricePopup == null && Entity.Alive && Game.Instance.State != Game.GameState.GameOver)
			{
				// Show opens the popup unconditionally. Auto opens it only when modifiers or the
				// multiplier make the modified hash differ from the base hash.
				if ((m_decoratorBehavior == DecoratorBehaviorType.Show) || ((m_decoratorBehavior == DecoratorBehaviorType.Auto) && (BaseCostHash != ModifiedCostHash)))
				{
					mPricePopupTimer += Time.deltaTime;

					// The popup opens only once more than half a second has been counted, and the
					// counter restarts from zero.
					if (mPricePopupTimer > 0.5f)
					{
						Popup popup = Resources.Load<Popup>("UI/Popups/Price/PricePopup");
						mPricePopup = Game.Instance.PopupManager.CreatePopup(popup, null, Entity, transform.position, Entity);
						mPricePopupTimer = 0;
					}
				}
			}

			if (mPricePopup != null)
			{
				// Closes an open popup under Hide, or under Auto once the two hashes match again.
				// Show never closes it here.
				if ((m_decoratorBehavior == DecoratorBehaviorType.Hide) || ((m_decoratorBehavior == DecoratorBehaviorType.Auto) && (BaseCostHash == ModifiedCostHash)))
				{
					mPricePopup.Close();
					mPricePopup = null;
				}
			}
		}

		// Methods

		public void							AddCostModifierKey(string key)
		{
			CostModifierKeys.Add(key);
		}

		public void							ClearCosts()
		{
			mCosts.Clear();
		}

		/// <summary>
		/// Entries are matched by ResourceData guid. A duplicate has its Amount added to the
		/// existing entry in place, so adding 5 then 3 gold leaves one entry of 8.
		/// </summary>
		public void							AddCost(ResourceManager.Resource cost)
		{
			foreach (ResourceManager.Resource existingCost in mCosts)
			{
				if (existingCost.Data.guid == cost.Data.guid)
				{
					existingCost.Amount += cost.Amount;
					return;
				}
			}

			mCosts.Add(cost);
		}

		/// <summary>
		/// Free items succeed without touching the payer. Otherwise Debit runs with this entity as
		/// the source and the item's multiplier and keys.
		/// </summary>
		public bool							Charge(Entity entity, bool allowPartial = false)
		{
			if (IsFree || Debit(entity, Entity, Costs, allowPartial, CostMultiplier, CostModifierKeys))
				return true;

			return false;
		}

		/// <summary>
		/// Hashes the costs after the zone modifier only, with a fixed multiplier of 1. It
		/// represents the unadjusted price that ModifiedCostHash is compared against.
		/// </summary>
		public int							BaseCostHash
		{
			get
			{
				int hashCode = 0;
				foreach (ResourceManager.Resource cost in Costs)
				{
					ResourceData data = cost.Data;
					int resourceCost = Game.Instance.Simulation.Zone.Data.GetModifiedCost(ref data, cost.Amount, CostModifierKeys);

					hashCode += (resourceCost.GetHashCode() + data.GetHashCode());
				}

				return (hashCode + (1.0f).GetHashCode() + (int)m_type);
			}
		}

		/// <summary>
		/// Hashes the costs after both modifiers and with the real multiplier. Any difference from
		/// BaseCostHash signals an adjusted price to the Auto popup logic.
		/// </summary>
		public int							ModifiedCostHash
		{
			get
			{
				int hashCode = 0;
				foreach (ResourceManager.Resource cost in Costs)
				{
					ResourceData data = cost.Data;
					int resourceCost = Game.Instance.Simulation.Zone.Data.GetModifiedCost(ref data, cost.Amount, CostModifierKeys);
					resourceCost = Game.Instance.ResourceManager.GetModifiedCost(ref data, resourceCost, CostModifierKeys);

					hashCode += (resourceCost.GetHashCode() + data.GetHashCode());
				}

				return (hashCode + CostMultiplier.GetHashCode() + (int)m_type);
			}
		}

		/// <summary>
		/// Returns the ResourceData of the first cost after the modifiers, which may have swapped
		/// it through the ref parameter. Returns null when there are no costs.
		/// </summary>
		public ResourceData PrimaryCostResource
		{
			get
			{
				foreach (ResourceManager.Resource cost in Costs)
				{
					ResourceData data = cost.Data;
					int resourceCost = Game.Instance.Simulation.Zone.Data.GetModifiedCost(ref data, cost.Amount, CostModifierKeys);
					resourceCost = Game.Instance.ResourceManager.GetModifiedCost(ref data, resourceCost, CostModifierKeys);

					return data;
				}

				return null;
			}
		}

		// Implementation

		private void						OnDataChange(Entity target, EntityEvent entityEvent)
		{
			ClosePopup();
		}

		/// <summary>
		/// Clearing the reference lets Process open a new popup later.
		/// </summary>
		private void						ClosePopup()
		{
			if (mPricePopup != null)
			{
				mPricePopup.Close();
				mPricePopup = null;
			}
		}
	}
}
