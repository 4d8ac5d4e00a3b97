/*
 * Behavior-tree action that spawns an item or blueprint entity near a target. The item data is
 * either taken straight from a shared data object or rolled from weighted loot tables under a
 * chosen random state. The roll is filtered to items that can drop or be discovered. A template is
 * then picked and the entity is spawned inside an ItemDataScope holding the data and table. The
 * new entity may be launched, carried by the target and written to m_output.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class DropItem : Action
    {
        /// <summary>
        /// sourceType picks between itemData and weightedLootTables, and dropType picks the roll
        /// filter and the template.
        /// </summary>
        [Serializable]
        public class DropItemData
        {
            public enum DataSourceType
            {
                Data,
                LootTable
            }

            public enum DropType
            {
                Item,
                Blueprint
            }

            public DropType dropType;

            public DataSourceType sourceType;

            public SharedDataObject itemData;

            public List<WeightedLootTableData> weightedLootTables = new List<WeightedLootTableData>();

        }

        [SerializeField, RequiredField] private SharedEntity m_target = null;
        [SerializeField, SharedRequired] private SharedEntity m_output = null;
        [SerializeField, SharedRequired] private SharedEntity m_source = null;
        [SerializeField] private SharedBool m_jump;
        [SerializeField] private SharedBool m_autoCarry;
        [SerializeField] private Rand.StateType m_tableRandState;
        [SerializeField] private SharedVector3 m_offset;
        /// <summary>
        /// Used in place of the per-item template, except that a Blueprint loot-table roll replaces
        /// it with the blueprint template.
        /// </summary>
        [SerializeField] private Entity m_templateOverride = null;
        [SerializeField] private DropItemData m_data = null;

        public override TaskStatus OnUpdate()
        {
            Entity spawn_template = m_templateOverride;

            // The as-cast yields null for any data that is not ItemData. In LootTable mode this
            // value is overwritten below.
            var item_data = m_data.itemData.Value as ItemData;

            LootTableData loot_table = null;

            if (m_data.sourceType == DropItemData.DataSourceType.LootTable)
            {
                using (new Rand.Scope(m_tableRandState))
                {
                    if (m_data.dropType == DropItemData.DropType.Item)
                    {
                        // Keeps only items whose CanDrop returns true, and discards the drop
                        // result. loot_table is filled by the roll and later passed to
                        // ItemDataScope.
                        item_data = LootTableData.GetCombinedWeightedItemData(m_data.weightedLootTables, (ItemData item) =>
                        {
                            ItemData.DropResult unused;
                            return item.CanDrop(out unused);
                        }, out loot_table);
                    }
                    else if (m_data.dropType == DropItemData.DropType.Blueprint)
                    {
                        // Blueprint rolls use the blueprint template even when an override is set,
                        // and keep only items whose CanDiscover returns true.
                        spawn_template = GameData.Instance.BlueprintTemplate;

                        item_data = LootTableData.GetCombinedWeightedItemData(m_data.weightedLootTables, (ItemData item) =>
                        {
                            ItemData.DiscoverResult unused;
                            return item.CanDiscover(out unused);
                        }, out loot_table);
                    }
                }
            }

            // Null here means the data was not ItemData or the roll returned null; nothing spawns
            // and the task fails.
            if (item_data != null)
            {
                // Override the template if we've set it, otherwise use our data.
                Entity spawn_template_to_use = spawn_template;
                // Example: an Item drop with no override uses GetItemTemplate for its data, and a
                // Blueprint drop from the Data source uses BlueprintTemplate.
                if (spawn_template_to_use == null)
                {
                    if (m_data.dropType == DropItemData.DropType.Blueprint)
                    {
                        spawn_template_to_use = GameData.Instance.BlueprintTemplate;
                    }
                    else
                    {
                        spawn_template_to_use = GameData.Instance.GetItemTemplate(item_data);
                    }
                }

                if (m_source.Value != null)
                {
                    ItemExt item = m_source.Value.GetExtension<ItemExt>();
                    // If the ItemExt exists then this item is owned by the player and we need to make sure
                    // the counter is increased so items dont stack up. If ItemExt is null then we leave the sGeneration at 0.
                    if (item != null)
                    {
                        ItemExt.sGeneration = item.Generation + 1;
                    }
                }

                // Used to create an item that overrides the loot table with specific data. Used primarily for crafting.
                using (new ItemExt.ItemDataScope(item_data, loot_table))
                {
                    // Spawn
                    Entity item = Game.Instance.Simulation.SpawnEntity(spawn_template_to_use, m_target.Value.Position + m_offset.Value, Quaternion.identity);

                    // Reset the persistence population counter
                    ItemExt.sGeneration = 0;

                    // If SpawnEntity returns null the task fails and m_output is left unchanged.
                    if (item != null)
                    {
                        if (m_jump.Value)
                        {
                            MoverExt mover = item.GetExtension<MoverExt>();
                            if (mover != null)
                            {
                                // Takes a random unit direction and scales x by 2–6 and z by 2–4,
                                // so landing spots form an ellipse rather than a circle.
                                Vector2 offset = Rand.InsideUnitCircle.normalized;
                                Vector3 newPosition = new Vector3(offset.x * Rand.Range(2.0f, 6.0f), 0, offset.y * Rand.Range(2.0f, 4.0f));

                                // The item is raised one unit before the landing point is computed
                                // from its transform.
                                item.transform.position += UnityEngine.Vector3.up;

                                // Find valid walkable position
                                UnityEngine.Vector3 pos = item.transform.LocalToWorldPoint(newPosition);
                                // Snaps the landing point to the nearest walkable position for the
                                // item's agent type.
                                pos = Simulation.GetNearestWalkablePosition(pos, item.AgentTypeID);

                                // Launch a short distance in a random direction
                                mover.Launch(pos, Rand.Range(4, 5), 75.0f);
                            }
                        }

                        // The target, not the source, picks up the new item. A missing CarryExt
                        // does not fail the task.
                        if (m_autoCarry.Value)
                        {
                            CarryExt source_carry = m_target.Value.GetExtension<CarryExt>();
                            if (source_carry != null)
                            {
                                source_carry.Carry(item);
                            }
                        }

                        m_output.SetValue(item);
                        return TaskStatus.Success;
                    }
                }
            }

            return TaskStatus.Failure;
        }
    }
}
