/*
 * Shows the icon of the item data carried by the entity passed in; any other data leaves the icon
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
	public class PotionPopup : Popup
	{
		[SerializeField]
		private Image m_icon;
		public override void Initialize(object data, Entity owner)
		{
			base.Initialize(data, owner);
			Entity entity = data as Entity;
			if (entity != null && entity.Data is ItemData)
			{
				ItemData itemData = entity.Data as ItemData;
				m_icon.sprite = itemData.Icon;
			}
		}
	}
}
