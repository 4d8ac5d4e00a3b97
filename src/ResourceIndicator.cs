using System;
using DG.Tweening;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// HUD counter for one resource of the player's avatar (gold, keys, thorium, nether). Changes
	/// count up or down and bump the icon, the way ResourcePanel shows bombs.
	/// </summary>
	public class ResourceIndicator : MonoBehaviour
	{
		[SerializeField, ResourceRef]
		private ResourceData m_resource = null;

		[SerializeField]
		private LocalizedText m_text = null;

		[SerializeField]
		private Transform m_icon = null;

		[SerializeField]
		private float m_tweenSpeed = 0.5f;

		[SerializeField]
		private float m_pickupBumpAmount = 1.25f;

		[SerializeField]
		private float m_pickupBumpFadeDuration = 0.25f;

		private InventoryExt mInventoryExt;
		private ResourceManager.Resource mResource;

		/// <summary>
		/// Starts at the avatar's amount with no count-up.
		/// </summary>
		public void Initialize(Entity avatar)
		{
			mInventoryExt = avatar != null ? avatar.GetExtension<InventoryExt>() : null;
			mResource = new ResourceManager.Resource(m_resource);
			if (mInventoryExt != null)
			{
				mResource.TweenTo(mInventoryExt.GetResource(m_resource), 0f, true);
			}
			m_text.Text = mResource.ToString();
		}

		public void Shutdown()
		{
			mInventoryExt = null;
		}

		private void Update()
		{
			if (mInventoryExt == null || mResource == null)
			{
				return;
			}

			int amount = mInventoryExt.GetResource(m_resource);
			if (amount != mResource.Target)
			{
				// A change of one snaps; a bigger one counts at m_tweenSpeed.
				mResource.TweenTo(amount, Math.Abs(amount - mResource.Target) > 1 ? m_tweenSpeed : 0f, true);
				if (m_icon != null)
				{
					m_icon.localScale = Vector3.one * m_pickupBumpAmount;
					m_icon.DOScale(1f, m_pickupBumpFadeDuration);
				}
			}
			m_text.Text = mResource.ToString();
		}
	}
}
