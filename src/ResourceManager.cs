/*
 * Applies global cost modifiers to resource costs, turns costs into rich-text strings and
 * comparisons, and records collected gold, thorium and nether into upgrade values on shutdown.
 * Modifiers are stored as copies and kept sorted by ModifierSort. GetModifiedCost walks them in
 * that order and may switch the resource a cost is paid in. The nested Resource type holds an
 * amount with cached rich-text strings and an optional tween that animates the shown amount toward
 * a target.
 */
namespace Landetor
{
    using System.Collections.Generic;

    using UnityEngine;

    using DG.Tweening;

    public class ResourceManager : MonoBehaviour
    {
        [System.Serializable]
        public class ResourceModifier
        {
            public enum ModifierType { Gain, Loss, Both }
            public string id;
            [CostModifierKey, CostModifierKeyObject] public string key;
            [ResourceRef, ResourceRefKey] public ResourceData resource;
            public ModifierType type;
            public ResourceOperation operation = new ResourceOperation();
            [ResourceRef, ResourceRefKey] public ResourceData resourceOverride;
            public int order;

            public ResourceModifier()
            {
                // Each new modifier gets its own id. Copies made by the copy constructor keep the
                // source id, so removing by the source's id also removes the copy.
                id = GUID.Get();
            }

            public ResourceModifier(ResourceModifier source)
            {
                id = source.id;
                key = source.key;
                resource = source.resource;
                type = source.type;
                // The copy fills its own freshly created operation, so later edits to the source's
                // operation do not reach it.
                operation.op = source.operation.op;
                operation.value.Value = source.operation.value.Value;
                resourceOverride = source.resourceOverride;
                order = source.order;
            }

            public override string ToString()
            {
                return string.Format("{0} {1} {2} {3} {4}", key, resource.Name, type, operation.op, operation.value.Value);
            }
        }

        [System.Serializable]
        public class ResourceOperation
        {
            [NumericOp, NumericOperator] public string op;
            public BehaviorDesigner.Runtime.SharedFloat value = new BehaviorDesigner.Runtime.SharedFloat();

            public int GetModifiedAmount(int amount)
            {
                // Unknown ops log a warning and leave the amount unchanged. "++=" and "--=" act
                // exactly like "+=" and "-=".
                float modifiedAmount = amount;
                switch (op)
                {
                    case "=":
                        modifiedAmount = value.Value;
                        break;
                    case "+=":
                    case "++=":
                        modifiedAmount += value.Value;
                        break;
                    case "-=":
                    case "--=":
                        modifiedAmount -= value.Value;
                        break;
                    case "*=":
                        modifiedAmount *= value.Value;
                        break;
                    case "∕=": // This is not a standard '/' character (Unicode 2215)
                        modifiedAmount /= value.Value;
                        break;
                    default:
                        Debug.LogWarningFormat("Unknown Resource Modification: {0}", op);
                        break;
                }

                // Results close to a whole number are rounded; all others round away from zero.
                // For example, 10 *= 1.25 gives 12.5 and returns 13, while 10 -= 12.5 gives -2.5
                // and returns -3.
                if (Mathf.Approximately(modifiedAmount, Mathf.Round(modifiedAmount)))
                    return Mathf.RoundToInt(modifiedAmount);
                else if (modifiedAmount > 0f)
                    return Mathf.CeilToInt(modifiedAmount);
                else if (modifiedAmount < 0f)
                    return Mathf.FloorToInt(modifiedAmount);
                else
                    return 0;
            }
        }

        [System.Serializable]
        public class WeightedResource : IWeighted
        {
            public int weight;
            public ResourceManager.Resource resource;

            public int Weight { get { return weight; } }
        }

        [System.Serializable]
        public class Resource
        {
            [UnityEngine.SerializeField] private int mAmount;
            [ResourceRef, UnityEngine.SerializeField] private ResourceData mData;

            private int mTweenTarget;
            private Tweener mTweener;

            public int Target { get { return mTweenTarget; } }
            public ResourceData Data { get { return mData; } }
            /// <summary>
            /// Setting Amount moves both the shown amount and the tween target at once, whereas a
            /// running tween changes only the shown amount.
            /// </summary>
            public int Amount { get { return mAmount; } set { SetAmount(value); mTweenTarget = value; } }

            private string mFormat;
            private string mIconFormat;

            public Resource(ResourceData data)
            {
                mData = data;
            }

            public Resource(ResourceData data, int amount)
            {
                mData = data;
                Amount = amount;
            }

            public void TweenTo(int amount, float duration, bool autoplay = true)
            {
                mTweenTarget = amount;
                if (mTweener != null)
                    mTweener.Kill(true);

                // Any running tween is first killed with completion, so it jumps to its end value.
                // The new tween writes through SetAmount rather than the Amount setter, leaving
                // Target at the final value while the shown amount climbs linearly. The reference
                // is cleared when the tween finishes, and a tween created without autoplay waits
                // for PlayTween.
                mTweener = DOTween.To(() => Amount, x => SetAmount(x), mTweenTarget, duration).SetEase(Ease.Linear).OnComplete(() => mTweener = null);
                if (!autoplay)
                    mTweener.Pause();
            }

            public void PlayTween()
            {
                if (mTweener != null)
                    mTweener.Play();
            }

            public override string ToString()
            {
                // Builds the cached strings on first use, for example after construction without
                // an amount or after deserialization, where only the amount and data are set.
                if (string.IsNullOrEmpty(mFormat))
                    SetAmount(mAmount);
                return mFormat;
            }

            public string ToIconString()
            {
                if (string.IsNullOrEmpty(mIconFormat))
                    SetAmount(mAmount);
                return mIconFormat;
            }

            private void SetAmount(int amount)
            {
                mAmount = amount;
                // Caches both strings. For example, data named Gold with amount 5 gives
                // <style="Gold">5</style>, and the icon form adds a sprite of the same name.
                mFormat = string.Format("<style=\"{0}\">{1}</style>", mData.Name, mAmount);
                mIconFormat = string.Format("<style=\"{0}\"><sprite name={0}>{1}</style>", mData.Name, mAmount);
            }
        }

        /// <summary>
        /// A modifier with this key matches any non-empty key list.
        /// </summary>
        public const string kAllKey = "*";
        public const string kNoneKey = "-";

        /// <summary>
        /// An empty key list, for which GetModifiedCost returns the value unchanged.
        /// </summary>
        public readonly static List<string> kEmpty = new List<string>();

        [SerializeField] private List<ResourceModifier> m_globalCostModifiers = null;

        public float BaseGoldKeepPercent { get; set; }

        public float GoldKeepPercent
        {
            get
            {
                // Sums the avatars' keep percents, adds the base and upgrade values, and clamps
                // the total to 0..100. For example, base 10, upgrade 15 and avatars 5 give 30.
                var goldKeepPercent = 0;
                for (int i = 0; i < Game.Instance.Simulation.Avatars.Count; ++i)
                {
                    var avatarEntity = Game.Instance.Simulation.Avatars[i];
                    var inventoryExt = avatarEntity.GetExtension<InventoryExt>();
                    if (inventoryExt != null)
                    {
                        goldKeepPercent += inventoryExt.GoldKeepPercent;
                    }
                }

                var keepPercentUpgradeValue = GameData.Instance.GetUpgradeValue(Upgrade.gold_keep_percent);

                return Mathf.Clamp(BaseGoldKeepPercent + keepPercentUpgradeValue + goldKeepPercent, 0f, 100f);
            }
        }

        public void Initialize()
        {
        }

        public void Shutdown()
        {
            // Shutting down stores this run's collected resources into the upgrade values.
            SetResourceUpgrades();
        }

        public void ClearModifiedCosts()
        {
            m_globalCostModifiers.Clear();
        }

        public void AddGlobalCostModifier(ResourceModifier modifier)
        {
            // Stores a copy and re-sorts, so later changes to the caller's object have no effect
            // and lookups see modifiers in ModifierSort order.
            m_globalCostModifiers.Add(new ResourceModifier(modifier));
            m_globalCostModifiers.Sort(ModifierSort);
        }

        public void RemoveGlobalCostModifier(string id)
        {
            // Removes every modifier with this id, including all copies added from the same
            // source.
            m_globalCostModifiers.RemoveAll(element => element.id == id);
        }

        public int GetModifiedCost(ref ResourceData data, int value, List<string> keys)
        {
            var modifiedValue = value;
            // An empty key list skips all modifiers, leaving both the value and data unchanged.
            if (keys.Count > 0)
            {
                foreach (var modifier in m_globalCostModifiers)
                {
                    if (modifier.key != kAllKey && !keys.Contains(modifier.key))
                        continue;

                    if (modifier.resource != data)
                        continue;

                    // Data may switch to the override resource, and later modifiers must then
                    // match that new resource to apply.
                    data = modifier.resourceOverride ?? modifier.resource;

                    // Only these op strings change the value; others such as "++=" match no
                    // branch, though data may already have been overridden above. "=" results are
                    // taken as they are, with no floor.
                    if (modifier.operation.op == "=")
                    {
                        modifiedValue = modifier.operation.GetModifiedAmount(modifiedValue);
                    }
                    else if (modifier.operation.op == "+=" || modifier.operation.op == "-=")
                    {
                        var newValue = modifier.operation.GetModifiedAmount(modifiedValue);
                        // Additive and multiplicative results are kept at or above 20% of the
                        // incoming value, rounded up. For example, value 50 with -= 45 gives 5,
                        // which is raised to 10.
                        modifiedValue = System.Math.Max(Mathf.CeilToInt(value * 0.20f), newValue);
                    }
                    else if (modifier.operation.op == "*=" || modifier.operation.op == "∕=") // This is not a standard '/' character (Unicode 2215)
                    {
                        var newValue = modifier.operation.GetModifiedAmount(modifiedValue);
                        modifiedValue = System.Math.Max(Mathf.CeilToInt(value * 0.20f), newValue);
                    }
                }
            }

            return modifiedValue;
        }

        public int GetGoldRetainAmount(int goldCollected)
        {
            var isDebt = goldCollected < 0;
            var retainPercent = GoldKeepPercent / 100f;
            // Debt, a negative total, is kept in full; otherwise the kept share is rounded. For
            // example, 250 gold at 30% keeps 75, and -40 returns -40.
            return isDebt ? goldCollected : Mathf.RoundToInt(goldCollected * retainPercent);
        }

        public void SetResourceUpgrades()
        {
            GetResourceAmounts(out int gold, out int thorium, out int nether);
            GameData.Instance.SetUpgradeValue(Upgrade.gold_collected, gold);

            var goldRetainAmount = GetGoldRetainAmount(gold);
            GameData.Instance.SetUpgradeValue(Upgrade.gold_retained, goldRetainAmount);
            // Debt is the retained amount when it is negative and 0 otherwise.
            GameData.Instance.SetUpgradeValue(Upgrade.debt, Mathf.Min(goldRetainAmount, 0));

            GameData.Instance.SetUpgradeValue(Upgrade.thorium_collected, thorium);
            GameData.Instance.SetUpgradeValue(Upgrade.nether_collected, nether);
        }

        private void GetResourceAmounts(out int gold, out int thorium, out int nether)
        {
            // Totals are summed across all avatars that have an inventory.
            gold = thorium = nether = 0;

            for (int i = 0; i < Game.Instance.Simulation.Avatars.Count; ++i)
            {
                var avatarEntity = Game.Instance.Simulation.Avatars[i];
                var inventoryExt = avatarEntity.GetExtension<InventoryExt>();
                if (inventoryExt != null)
                {
                    gold += inventoryExt.GetResource(GameData.Instance.GoldResource);
                    thorium += inventoryExt.GetResource(GameData.Instance.ThoriumResource);
                    nether += inventoryExt.GetResource(GameData.Instance.NetherResource);
                }
            }
        }

        /// <summary>
        /// Sorts additive ops ("+=", "-=") first, then multiplicative ones ("*=", "∕="), then
        /// unknown strings, with "=" last. For example, "=", "*=", "+=" sort as "+=", "*=", "=".
        /// The order field only breaks ties between identical op strings; "+=" against "-=" and
        /// "*=" against "∕=" compare as equal.
        /// </summary>
        public static int ModifierSort(ResourceModifier lhs, ResourceModifier rhs)
        {
            var lhsOp = lhs.operation.op;
            var rhsOp = rhs.operation.op;
            if (lhsOp == rhsOp)
                return lhs.order.CompareTo(rhs.order);

            if (lhsOp == "+=" || lhsOp == "-=")
                if (rhsOp != "+=" && rhsOp != "-=")
                    return -1;

            if (rhsOp == "+=" || rhsOp == "-=")
                if (lhsOp != "+=" && lhsOp != "-=")
                    return 1;

            if (lhsOp == "*=" || lhsOp == "∕=")
                if (rhsOp != "+=" && rhsOp != "-=" && rhsOp != "*=" && rhsOp != "∕=")
                    return -1;

            if (rhsOp == "*=" || rhsOp == "∕=")
                if (lhsOp != "+=" && lhsOp != "-=" && lhsOp != "*=" && lhsOp != "∕=")
                    return 1;

            if (lhsOp == "=" && rhsOp != "=")
                return 1;

            if (rhsOp == "=" && lhsOp != "=")
                return -1;

            return 0;
        }

        public static string ToString(List<Resource> costs, float multiplier, List<string> baseModifierKeys, List<string> globalModifierKeys)
        {
            // Each cost passes through the zone's modifiers with the base keys, then through the
            // global ones. It is then multiplied, floored, and shown with the sprite of the
            // resource it ends up paid in. Each entry ends with a space, and an empty list gives
            // an empty string.
            var costDescription = string.Empty;
            foreach (var resource in costs)
            {
                var data = resource.Data;
                var baseCost = Game.Instance.Simulation.Zone.Data.GetModifiedCost(ref data, resource.Amount, baseModifierKeys);
                var modifiedCost = Game.Instance.ResourceManager.GetModifiedCost(ref data, baseCost, globalModifierKeys);
                costDescription += string.Format("<style=\"{0}\"><sprite name=\"{0}\">{1}</style> ", data.Name, Mathf.FloorToInt(modifiedCost * multiplier).ToString("N0"));
            }
            
            return costDescription;
        }

        public static int CompareCosts(List<Resource> costs, float multiplier, List<string> baseModifierKeys, List<string> globalModifierKeys)
        {
            foreach (var resource in costs)
            {
                var data = resource.Data;
                var baseCost = Game.Instance.Simulation.Zone.Data.GetModifiedCost(ref data, resource.Amount, baseModifierKeys);
                // Passing kEmpty gives the cost before global modifiers. This compares the
                // zone-modified cost with the floored, multiplied global cost; for example, 100
                // against 80 returns 1.
                var baseModifiedCost = Game.Instance.ResourceManager.GetModifiedCost(ref data, baseCost, kEmpty);
                var modifiedCost = Game.Instance.ResourceManager.GetModifiedCost(ref data, baseCost, globalModifierKeys);
                
                // Only the first resource whose data ends up unchanged decides the result; if none
                // qualifies, 0 is returned.
                if (data == resource.Data)
                    return baseModifiedCost.CompareTo(Mathf.FloorToInt(modifiedCost * multiplier));
            }

            return 0;
        }
    }
}
