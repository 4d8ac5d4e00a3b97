/*
 * Shows an entity's price, or a free label when it costs nothing. When modifiers change the cost,
 * the base price is struck through with the modified price beside it. Initialize caches the
 * CostExt and its two hashes. Update reruns Configure only when either hash changes, so the texts
 * are rebuilt on a cost change rather than every frame.
 */
using UnityEngine;

namespace Landetor
{
    public class PricePopupDetailed : Popup
    {
        [SerializeField]
        private LocalizedText m_actualCostText;

        [SerializeField]
        private LocalizedText m_baseCostText;

        [SerializeField]
        private GameObject m_strike;

        [SerializeField]
        private LocID m_freeLocID;

        /// <summary>
        /// Last seen CostExt hashes; comparing them with the live values detects cost changes.
        /// </summary>
        private int mBaseCostHash;
        private int mModifiedCostHash;

        private CostExt mCostExt;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);

            mCostExt = owner.GetExtension<CostExt>();
            mBaseCostHash = mCostExt.BaseCostHash;
            mModifiedCostHash = mCostExt.ModifiedCostHash;

            Configure();
        }

        protected override void Update()
        {
            base.Update();

            if (mBaseCostHash != mCostExt.BaseCostHash || mModifiedCostHash != mCostExt.ModifiedCostHash)
            {
                mBaseCostHash = mCostExt.BaseCostHash;
                mModifiedCostHash = mCostExt.ModifiedCostHash;
                Configure();
            }
        }

        private void Configure()
        {
            if (mCostExt.IsFree)
            {
                m_baseCostText.LocID = m_freeLocID;
                m_actualCostText.gameObject.SetActive(false);
                m_strike.SetActive(false);
            }
            else
            {
                // The base price uses multiplier 1 and no second modifier list. The actual price
                // below applies CostMultiplier and the modifier keys.
                m_baseCostText.Text = ResourceManager.ToString(mCostExt.Costs, 1, mCostExt.CostModifierKeys, ResourceManager.kEmpty);
                m_actualCostText.Text = ResourceManager.ToString(mCostExt.Costs, mCostExt.CostMultiplier, mCostExt.CostModifierKeys, mCostExt.CostModifierKeys);
                // The strike and the actual price appear only when the base and modified hashes
                // differ.
                m_actualCostText.gameObject.SetActive(mBaseCostHash != mModifiedCostHash);
                m_strike.SetActive(mBaseCostHash != mModifiedCostHash);
            }
        }
    }
}
