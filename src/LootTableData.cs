/*
 * Defines weighted loot tables that pick an item for a drop. Each entry keeps a serialized base
 * weight and a transient adjusted weight. GetItem resets adjusted weights from base weights,
 * zeroes any entry the caller's callback rejects, and draws through Rand inside a scope set by the
 * table's random-state type. If nothing can be drawn, it repeats this on a fallback table and then
 * returns the default item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    /// <summary>
    /// Pairs a table with a weight so GetCombinedWeightedItemData can first choose among tables and
    /// then draw from the chosen one.
    /// </summary>
    [Serializable]
    public class WeightedLootTableData : IWeighted
    {
        public int weight;

        public LootTableData data;
        
        public int Weight => weight;
    }
    
    public class LootTableData : DataObject
    {
        public delegate bool DropCallback(ItemData item);
        
        [Serializable]
        public class LootData : IWeighted
        {
            public int weight;
            public ItemData item;
            
            /// <summary>
            /// Not serialized and recomputed by each GetItem call; weighted selection reads this
            /// value, not weight.
            /// </summary>
            [NonSerialized] public int adjustedWeight;
            
            public int Weight => adjustedWeight;
        }

        [SerializeField] string         m_name;
        [Header("Rerolling")]
        [SerializeField] Rand.StateType m_randStateType;
        [EnumFlags]
        [SerializeField] ItemData.ItemHint   m_rerollHint;
        
        [Header("Fallbacks")]
        [SerializeField] LootTableData m_fallbackTable;
        [SerializeField] ItemData      m_defaultLoot;
        [SerializeField] List<LootData>     m_loot;

        public string Name => m_name;
        
        public ItemData.ItemHint RerollHint => m_rerollHint;
        
        public List<LootData> Loot => m_loot;

        /// <summary>
        /// table is set to the chosen table, or null when none can be chosen; the returned item may
        /// still be the chosen table's default or null.
        /// </summary>
        public static ItemData GetCombinedWeightedItemData(List<WeightedLootTableData> weightedLootTables, DropCallback callback, out LootTableData table)
        {
            if (Rand.GetWeightedElement(weightedLootTables, out var selectedTable))
            {
                table = selectedTable.data;
                return selectedTable.data.GetItem(callback);
            }
            
            table = null;
            
            return null;
        }

        public ItemData GetItem(DropCallback callback)
        {
            // Adjusted weights are overwritten on every call, so a rejection from an earlier
            // callback does not carry over. Example: base weights 3 and 1 with the second item
            // rejected give adjusted weights 3 and 0.
            foreach (var kvp in Loot)
            {
                kvp.adjustedWeight = kvp.weight;
                if (callback(kvp.item) == false)
                {
                    kvp.adjustedWeight = 0;
                }
            }
            
            // The scope covers both draws, so the fallback table's draw uses this table's
            // random-state type, not the fallback's own.
            using (new Rand.Scope(m_randStateType))
            {
                if (Rand.GetWeightedElement(Loot, out var result))
                {
                    return result.item;
                }
                
                if (m_fallbackTable != null)
                {
                    foreach (var kvp in m_fallbackTable.Loot)
                    {
                        kvp.adjustedWeight = kvp.weight;
                        if (callback(kvp.item) == false)
                        {
                            kvp.adjustedWeight = 0;
                        }
                    }

                    if (Rand.GetWeightedElement(m_fallbackTable.Loot, out var fallbackResult))
                    {
                        return fallbackResult.item;
                    }
                }
            }
            
            // Reached when both draws fail or no fallback is set; the default item is not passed
            // through the callback.
            return m_defaultLoot;
        }
        
        /// <summary>
        /// New entries get weight 1; an item already present keeps its existing entry and weight.
        /// </summary>
        public void Add(ItemData item)
        {
            if (Contains(item) == false)
            {
                m_loot.Add(new LootData()
                {
                    weight = 1,
                    item = item,
                });
            }
        }
  
        /// <summary>
        /// Removes every entry holding this item, not only the first.
        /// </summary>
        public void Remove(ItemData item)
        {
            m_loot.RemoveAll(element => element.item == item);
        }
        
        public bool Contains(ItemData item)
        {
            return m_loot.Find(element => element.item == item) != null;
        }
    }
}
