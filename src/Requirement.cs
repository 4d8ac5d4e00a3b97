/*
 * Describes one serializable game condition and evaluates lists of them. Each Requirement's type
 * selects what Check reads: upgrade values, discovery or unlock flags of entityData, items and
 * totals summed over every player avatar, the game mode or a zone tag. Numeric types pass their
 * total to Compare, which tests it against value with the operator string in comparison. CheckAll
 * chains the results left to right using each entry's operation.
 */
namespace Landetor
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public class Requirement
    {
        /// <summary>
        /// Joins a requirement to the next one in a list; the last entry's operation is never read.
        /// </summary>
        public enum OperationType
        {
            And,
            Or
        }

        public enum RequirementType
        {
            Upgrade,
            Discovered,
            Unlocked,
            NotDiscovered,
            NotUnlocked,
            HasItem,
            DoesNotHaveItem,
            Resource,
            RemainingBlueprints,
            RelicCount,
            BlessingCount,
            CurseCount,
            MaxHP,
            MaxPadding,
            ShopItemCount,
            IsStoryMode,
            IsRogueMode,
            ZoneTag
        }

        public RequirementType type;
        public OperationType operation;
        /// <summary>
        /// Upgrade name, read only by the Upgrade type.
        /// </summary>
        [Upgrade]
        public string key;
        /// <summary>
        /// Threshold for Compare; the int total is converted to float before comparing.
        /// </summary>
        public float value;
        /// <summary>
        /// Must be one of Comparisons; any other string makes Compare return false.
        /// </summary>
        public string comparison;
        /// <summary>
        /// Read only by ZoneTag, as the tag to look for.
        /// </summary>
        public string stringData;
        /// <summary>
        /// Used by Discovered, Unlocked, their negations and the item types, which cast it to
        /// ItemData.
        /// </summary>
        public EntityData entityData;
        /// <summary>
        /// Read only by the Resource type.
        /// </summary>
        public ResourceData resourceData;

        /// <summary>
        /// The operator strings Compare understands.
        /// </summary>
        public static string[] Comparisons = new string[]
        {
            "==", "!=", ">", ">=", "<", "<="
        };

        /// <summary>
        /// There is no precedence: each step combines the running result with the next check using
        /// the previous entry's operation, so [A And, B Or, C] gives (A &amp;&amp; B) || C. An
        /// empty list returns true. Because &amp;&amp; and || short-circuit, a step's Check is not
        /// called when the running result already decides it, that is false before And or true
        /// before Or.
        /// </summary>
        public static bool CheckAll(List<Requirement> requirements)
        {
            bool result = true; 
            for(int i = 0; i < requirements.Count; ++i)
            {
                var req = requirements[i];
                if (i == 0)
                {
                    result = req.Check();
                }
                else
                {
                    switch (requirements[i - 1].operation)
                    {
                        case Requirement.OperationType.And:
                            result = result && req.Check();
                            break;
                        case Requirement.OperationType.Or:
                            result = result || req.Check();
                            break;
                    }
                }
            }
            return result;
        }

        public bool Check()
        {
            switch (type)
            {
                case RequirementType.Upgrade:
                    {
                        // For example, an upgrade at 3 with ">=" and value 2 passes.
                        int value = GameData.Instance.GetUpgradeValue(key);
                        return Compare(value);
                    }
                case RequirementType.Discovered:
                    {
                        return entityData.IsDiscovered;
                    }
                case RequirementType.Unlocked:
                    {
                        return entityData.IsUnlocked;
                    }
                case RequirementType.NotDiscovered:
                    {
                        return !entityData.IsDiscovered;
                    }
                case RequirementType.NotUnlocked:
                    {
                        return !entityData.IsUnlocked;
                    }
                // One case serves both types: the first avatar holding the item settles it, true
                // for HasItem and false for DoesNotHaveItem, and if no avatar holds it the answer
                // flips. Players without an avatar are ignored.
                case RequirementType.HasItem:
                case RequirementType.DoesNotHaveItem:
                    {
                        foreach (var player in Game.Instance.Simulation.Players)
                        {
                            if (player.Avatar != null)
                            {
                                if (player.Avatar.HasItem(entityData as ItemData))
                                {
                                    return type == RequirementType.HasItem;
                                }
                            }
                        }
                        return type == RequirementType.DoesNotHaveItem;
                    }
                case RequirementType.Resource:
                    {
                        // Sums the resource over all avatars' inventories before comparing, so two
                        // players holding 3 and 4 pass ">=" 7.
                        int totalResource = 0;
                        foreach (var player in Game.Instance.Simulation.Players)
                        {
                            if (player.Avatar != null)
                            {
                                InventoryExt inventory = player.Avatar.GetComponent<InventoryExt>();
                                if (inventory != null)
                                {
                                    totalResource += inventory.GetResource(resourceData);
                                }
                            }
                        }
                        return Compare(totalResource);
                    }
                case RequirementType.RemainingBlueprints:
                    {
                        int missingCount = GameData.Instance.GetRemainingBlueprintCount();
                        return Compare(missingCount);
                    }
                case RequirementType.RelicCount:
                    {
                        int count = 0;
                        foreach(var player in Game.Instance.Simulation.Players)
                        {
                            // Players without an avatar are skipped, as in the other totals.
                            if (player.Avatar != null) count += player.Avatar.GetItemCount(ItemData.ItemHint.Relic);
                        }
                        return Compare(count);
                    }
                // Blessing and curse totals follow the same pattern as relics, each counting one
                // item hint across avatars.
                case RequirementType.BlessingCount:
                    {
                        int count = 0;
                        foreach (var player in Game.Instance.Simulation.Players)
                        {
                            if (player.Avatar != null) count += player.Avatar.GetItemCount(ItemData.ItemHint.Blessing);
                        }
                        return Compare(count);
                    }
                case RequirementType.CurseCount:
                    {
                        int count = 0;
                        foreach (var player in Game.Instance.Simulation.Players)
                        {
                            if (player.Avatar != null) count += player.Avatar.GetItemCount(ItemData.ItemHint.Curse);
                        }
                        return Compare(count);
                    }
                case RequirementType.MaxHP:
                    {
                        // Adds every avatar's MaxHP rather than taking the largest; for example 5
                        // and 6 give 11.
                        int maxHP = 0;
                        foreach (var player in Game.Instance.Simulation.Players)
                        {
                            Entity playerAvatar = player.Avatar;
                            if (playerAvatar != null)
                            {
                                HealthExt health = playerAvatar.GetComponent<HealthExt>();
                                if (health != null)
                                {
                                    maxHP += health.MaxHP;
                                }
                            }
                        }

                        return Compare(maxHP);
                    }
                case RequirementType.MaxPadding:
                    {
                        // Summed across avatars the same way as MaxHP.
                        int maxPadding = 0;
                        foreach (var player in Game.Instance.Simulation.Players)
                        {
                            Entity playerAvatar = player.Avatar;
                            if (playerAvatar != null)
                            {
                                HealthExt health = playerAvatar.GetComponent<HealthExt>();
                                if (health != null)
                                {
                                    maxPadding += health.MaxPadding;
                                }
                            }
                        }

                        return Compare(maxPadding);
                    }
                case RequirementType.ShopItemCount:
                    {
                        int shopItems = 0;
                        // Per avatar, the three scratch values are floored and added; the
                        // low_stock upgrade is then subtracted once from the total. For example,
                        // scratch values 2.0, 1.5 and 3.0 with low_stock 1 give 2 + 1 + 3 - 1 = 5.
                        string[] keys = new string[] { "shop_food", "shop_basic_item", "shop_potion_relic" };
                        foreach(var player in Game.Instance.Simulation.Players)
                        {
                            if(player.Avatar != null)
                            {
                                ScratchPadExt shopItemScratchPad = player.Avatar.GetComponent<ScratchPadExt>();
                                // Avatars without a ScratchPadExt add nothing.
                                if(shopItemScratchPad != null)
                                {
                                    foreach(string key in keys)
                                    {
                                        shopItems += Mathf.FloorToInt(shopItemScratchPad.GetScratchValue(key));
                                    }
                                }
                            }
                        }
                        shopItems -= GameData.Instance.GetUpgradeValue(Upgrade.low_stock);
                        return Compare(shopItems);
                    }
                case RequirementType.IsStoryMode:
                    {
                        // The mode types ignore comparison and value, like the flag and tag types.
                        return Game.Instance.Mode == Game.GameMode.Story;
                    }
                case RequirementType.IsRogueMode:
                    {
                        return Game.Instance.Mode == Game.GameMode.Rogue;
                    }
                case RequirementType.ZoneTag:
                    {
                        return Game.Instance.Simulation.Zone.Data.HasTag(stringData);
                    }
                // Every named type is handled above, so only a value outside the enum reaches
                // here.
                default:
                    return false;
            }
        }

        /// <summary>
        /// toCompare is promoted to float for each test, so value 2.5 with "&gt;" passes for 3 but
        /// not for 2, and with "==" a fractional value never matches.
        /// </summary>
        private bool Compare(int toCompare)
        {
            switch (comparison)
            {
                case "==":
                    return toCompare == value;
                case "!=":
                    return toCompare != value;
                case ">":
                    return toCompare > value;
                case ">=":
                    return toCompare >= value;
                case "<":
                    return toCompare < value;
                case "<=":
                    return toCompare <= value;
            }
            // Reached for an unknown or null comparison string.
            return false;
        }
    }
}
