/*
 * On setup, turns the gold lost this run into scattered pickups and removes that value from the
 * owner's gold over several frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class SackExt : Extension
    {
        [System.Serializable]
        public class ScatterData
        {
            public int denomination;
            public int threshold;
            public ItemData item;
        }
        
        [SerializeField] Entity m_scatterPrefab;
        [SerializeField] List<ScatterData> m_scatterData;
        [SerializeField] int m_minDenomination = 5;

        /// <summary>
        /// Shared across instances and cleared at the start of each spew.
        /// </summary>
        static List<ItemData> sItems = new List<ItemData>(50);

        public override void Setup()
        {
            StartCoroutine(SpewCoroutine());
        }

        IEnumerator SpewCoroutine()
        {
            int gold = GameData.Instance.GetUpgradeValue(Upgrade.gold_collected);
            int retained = GameData.Instance.GetUpgradeValue(Upgrade.gold_retained);

            // Gold collected minus gold retained is the amount to scatter.
            int goldLost = gold - retained;

            sItems.Clear();

            // Each pass takes the first entry, in list order, whose threshold is met and whose
            // denomination is below the remaining gold. Example with entries (10, threshold 20)
            // and (5, threshold 0) and 23 lost: 23 takes 10, 13 takes 5, 8 takes 5, and the 3 left
            // goes to the final deduction.
            while (goldLost > m_minDenomination)
            {
                foreach (ScatterData data in m_scatterData)
                {
                    if (goldLost >= data.threshold && goldLost > data.denomination)
                    {
                        sItems.Add(data.item);
                        goldLost -= data.denomination;
                        break;
                    }
                }
            }

            InventoryExt inventoryExt = Owner.GetExtension<InventoryExt>();
            // Nothing is scattered or removed when the owner has no InventoryExt.
            if (inventoryExt != null)
            {
                sItems.Shuffle();
                
                foreach (ItemData item in sItems)
                {
                    ItemExt.ScatterItem(m_scatterPrefab, item, transform.position);
                    inventoryExt.ChangeResource(GameData.Instance.GoldResource, -item.UserData);

                    // Real-time waits pace one item per 0.05 seconds regardless of time scale.
                    yield return new WaitForSecondsRealtime(0.05f);
                }
                
                // Each item has already removed its own UserData, and this removes the remainder
                // left below the minimum denomination.
                inventoryExt.ChangeResource(GameData.Instance.GoldResource, -goldLost);
            }
        }
    }
}
