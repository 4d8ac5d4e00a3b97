/*
 * A UI list entry that shows the bound data's icon when that data is EntityData. Each frame it
 * also shows a locked or unlocked marker, but only for item data that is not a default item.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class CheatListItem : UIListItem
    {
        [SerializeField]
        private Image m_icon;

        [SerializeField]
        private GameObject m_lockedIndicator;

        [SerializeField]
        private GameObject m_unlockedIndicator;

        public override void Initialize(DataObject data)
        {
            base.Initialize(data);

            if (Data is EntityData entityData)
            {
                m_icon.sprite = entityData.Icon;
            }
        }

        protected override void Update()
        {
            base.Update();

            // Both markers are cleared first, so non-item data and default items show neither
            // marker.
            m_lockedIndicator.SetActive(false);
            m_unlockedIndicator.SetActive(false);

            if (Data is ItemData itemData)
                if (!itemData.IsDefault)
                {
                    m_lockedIndicator.SetActive(!itemData.IsUnlocked);
                    m_unlockedIndicator.SetActive(itemData.IsUnlocked);
                }
        }
    }
}
