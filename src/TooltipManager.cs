using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Shows one tooltip at a time, placed at its owner on the tooltip layer; a new one replaces
	/// the old, and it closes when its owner goes away.
	/// </summary>
	public class TooltipManager : MonoBehaviour
	{
		/// <summary>
		/// The layer tooltips are made under; this object when unset.
		/// </summary>
		[SerializeField]
		private RectTransform m_container;

		private Tooltip mTooltip;
		private UITooltipable mOwner;

		private Transform Container { get { return m_container != null ? m_container : transform; } }

		public void ShowTooltip(UITooltipable owner)
		{
			CloseTooltip();
			if (owner == null || owner.TooltipPrefab == null)
			{
				return;
			}

			mOwner = owner;
			mTooltip = Instantiate(owner.TooltipPrefab, Container, false);
			mTooltip.transform.position = owner.transform.position;
			mTooltip.Initialize(owner);
		}

		public void CloseTooltip()
		{
			if (mTooltip != null)
			{
				Destroy(mTooltip.gameObject);
			}
			mTooltip = null;
			mOwner = null;
		}

		/// <summary>
		/// Closes the tooltip only when it is owner's.
		/// </summary>
		public void CloseTooltip(UITooltipable owner)
		{
			if (mOwner != null && mOwner == owner)
			{
				CloseTooltip();
			}
		}

		private void Update()
		{
			if (mTooltip != null && (mOwner == null || !mOwner.isActiveAndEnabled))
			{
				CloseTooltip();
			}
		}
	}
}
