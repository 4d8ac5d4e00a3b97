/*
 * Shows an owner's cost, or a free label, with indicators for a raised or lowered cost. The
 * display is rebuilt whenever the cost extension's base or modified hash changes.
 */
using UnityEngine;

namespace Landetor
{
	public class PricePopup : Popup
	{
		[SerializeField]
		private LocalizedText m_costText;

		[SerializeField]
		private GameObject m_increaseIndicator;

		[SerializeField]
		private GameObject m_decreaseIndicator;

		[SerializeField]
		private LocID m_freeLocID;

		/// <summary>
		/// These cached hashes are compared each Update, so Configure runs only when a cost has
		/// changed.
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
				m_costText.LocID = m_freeLocID;
				m_increaseIndicator.SetActive(value: false);
				m_decreaseIndicator.SetActive(value: false);
				return;
			}
			m_costText.Text = ResourceManager.ToString(mCostExt.Costs, mCostExt.CostMultiplier, mCostExt.CostModifierKeys, mCostExt.CostModifierKeys);
			// A negative comparison shows the increase indicator and a positive one shows the
			// decrease indicator; zero shows neither.
			int costComparison = ResourceManager.CompareCosts(mCostExt.Costs, mCostExt.CostMultiplier, mCostExt.CostModifierKeys, mCostExt.CostModifierKeys);
			m_increaseIndicator.SetActive(costComparison < 0);
			m_decreaseIndicator.SetActive(costComparison > 0);
		}
	}
}
