/*
 * A shared base for panels that show the player's current upgrade levels. Initialize stores the
 * entity. For weapon, tunic, gloves, range and bomb, it takes the Upgrade key from the first
 * entry, gets a level for it from the subclass, and shows the entry at that index with that level.
 * Misc upgrades come from a collection grouped by key, and each key is handled once. The first
 * misc item shown reuses the template itself, and later ones are clones placed in the layout.
 * Subclasses supply GetUpgradeValue and GetUpgradeDelta from their own store.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Landetor
{
    public abstract class UpgradePanelBase : MonoBehaviour
    {
        [SerializeField]
        protected UpgradeListItem m_weaponUpgrade = null;
        [SerializeField]
        protected UpgradeListItem m_tunicUpgrade = null;
        [SerializeField]
        protected UpgradeListItem m_glovesUpgrade = null;
        [SerializeField]
        protected UpgradeListItem m_rangeUpgrade = null;
        [SerializeField]
        protected UpgradeListItem m_bombDamageUpgrade = null;
        [Header("Misc Upgrades")]
        [SerializeField]
        private DataObjectCollection m_miscUpgrades = null;
        [SerializeField]
        private Transform m_upgradeLayout = null;
        [SerializeField]
        private UpgradeListItem m_upgradeTemplate = null;

        protected Entity mEntity = null;
        
        /// <summary>
        /// The current level for an upgrade key. It is also used as an index into the upgrade
        /// lists, so it must stay within each list's range.
        /// </summary>
        protected abstract int GetUpgradeValue(string key);
        /// <summary>
        /// A nonzero delta for a key switches the misc loop below to matching levels along the
        /// entry chain.
        /// </summary>
        protected abstract int GetUpgradeDelta(string key);
        
        public virtual void Initialize(Entity entity, UnityAction<UIButton> buttonEvent)
        {
            mEntity = entity;
            
            // Entry 0 only supplies the key; for example, a value of 2 shows WeaponUpgrades[2] at
            // level 2.
            UpgradeData weaponData = GameData.Instance.WeaponUpgrades[0] as UpgradeData;
            int weaponLevel = GetUpgradeValue(weaponData.Upgrade);
            m_weaponUpgrade.Initialize(GameData.Instance.WeaponUpgrades[weaponLevel] as EntityData);
            m_weaponUpgrade.SetLevel(weaponLevel);
            
            UpgradeData tunicData = GameData.Instance.TunicUpgrades[0] as UpgradeData;
            int tunicLevel = GetUpgradeValue(tunicData.Upgrade);
            m_tunicUpgrade.Initialize(GameData.Instance.TunicUpgrades[tunicLevel] as EntityData);
            m_tunicUpgrade.SetLevel(tunicLevel);
            
            UpgradeData glovesData = GameData.Instance.GloveUpgrades[0] as UpgradeData;
            int glovesLevel = GetUpgradeValue(glovesData.Upgrade);
            m_glovesUpgrade.Initialize(GameData.Instance.GloveUpgrades[glovesLevel] as EntityData);
            m_glovesUpgrade.SetLevel(glovesLevel);
            
            UpgradeData rangeData = GameData.Instance.RangeUpgrades[0] as UpgradeData;
            int rangeLevel = GetUpgradeValue(rangeData.Upgrade);
            m_rangeUpgrade.Initialize(GameData.Instance.RangeUpgrades[rangeLevel] as EntityData);
            m_rangeUpgrade.SetLevel(rangeLevel);
            
            UpgradeData bombDamageData = GameData.Instance.BombUpgrades[0] as UpgradeData;
            int bombDamageLevel = GetUpgradeValue(bombDamageData.Upgrade);
            m_bombDamageUpgrade.Initialize(GameData.Instance.BombUpgrades[bombDamageLevel] as EntityData);
            m_bombDamageUpgrade.SetLevel(bombDamageLevel);

            // Keys already handled, so a key that appears again in the collection is skipped.
            List<string> upgradeKeys = new List<string>();
            UpgradeListItem item = null;
            int i = 0;
            while (i < m_miscUpgrades.Count)
            {
                UpgradeData upgradeData = m_miscUpgrades[i] as UpgradeData;
                if (!upgradeKeys.Contains(upgradeData.Upgrade))
                {
                    upgradeKeys.Add(upgradeData.Upgrade);

                    int upgradeDelta = GetUpgradeDelta(upgradeData.Upgrade);
                    // With a zero delta, only the key's first entry is shown, at level 0.
                    if (upgradeDelta == 0)
                    {
                        // The first item displayed is the template itself; each later one is a
                        // clone parented under the layout.
                        item = item == null ? m_upgradeTemplate : Instantiate(m_upgradeTemplate, m_upgradeLayout, false);
                        item.Initialize(upgradeData);
                        item.SetLevel(upgradeDelta);
                    }
                    else
                    {
                        int upgradeValue = GetUpgradeValue(upgradeData.Upgrade);
                        // Walks the Next chain from the key's first entry and shows each entry
                        // whose UserData equals the current value. The index i advances once per
                        // chain node, so the chain's entries are expected to follow one another in
                        // the collection. Example: with value 2 and a chain with UserData 1, 2 and
                        // 3, only the middle entry is shown and i moves forward by 3.
                        while (upgradeData != null)
                        {
                            if (upgradeValue == upgradeData.UserData)
                            {
                                item = item == null ? m_upgradeTemplate : Instantiate(m_upgradeTemplate, m_upgradeLayout, false);
                                item.Initialize(upgradeData);
                                item.SetLevel(upgradeDelta);
                            }
                            upgradeData = upgradeData.Next;
                            ++i;
                        }
                        // Skips the ++i below, since i has already moved past the whole chain.
                        continue;
                    }
                }
                ++i;
            }
        }
    }
}
