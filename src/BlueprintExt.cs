using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	public class BlueprintExt : ItemExt
	{
		public override void Setup()
		{
			// Explicit data wins, then spawn data, then a roll from the loot tables limited to
			// discoverable items.
			ItemData itemData = m_data ?? sSpawnData;

			if (itemData == null && m_weightedLootTables.Count > 0)
			{
				using (var randContext = new Rand.Scope(Rand.StateType.Table))
				{
					LootTableData overrideTable;
					itemData = LootTableData.GetCombinedWeightedItemData(m_weightedLootTables,
						item =>
						{
							ItemData.DiscoverResult _;
							return item.CanDiscover(out _);
						}, out overrideTable);
				}
			}

			var isDiscoverable = itemData != null;
			// A blueprint with nothing to discover, or already discovered, removes itself so it is
			// offered only once.
			if (!isDiscoverable || itemData.IsDiscovered)
			{
				Game.Instance.Simulation.DestroyEntity(Entity);
			}
			else
			{
				SetData(itemData);
			}
		}

		public override bool Pickup(Entity picker, bool purchase, string slot)
		{
			if (m_pickable)
			{
				CostExt cost = Entity.GetExtension<CostExt>();

				// If it has a cost, check if it's current value is satisfied, otherwise prevent pickup
				if (cost != null)
				{
					// Purchasing must succeed in charging the cost; picking up without purchase is
					// only allowed when it is free.
					if (purchase && cost.Charge(picker, false) == false ||
						!purchase && cost.IsFree == false)
					{
						return false;
					}
				}

				picker.FireEvent(new EntityEvent.PicksUp(Entity.Position, Entity, m_data));  // Notify the entity, that picks it up
				Entity.FireEvent(new EntityEvent.PickedUp(Entity.Position, picker, slot)); // Notify the pickup, that it was picked up!
				
				return true;
			}

			return false;
		}

		protected override void AddTags()
		{
		}
		protected override void RemoveTags()
		{
		}
	}
}
