/*
 * Entity row for items that adds a slot-based background, a level badge and a sticky marker.
 * Initialize sets the background from the matching slot entry, and SetMetaData stores the level
 * and sticky values and displays them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class BlessingListItem : EntityListItem
    {
        [SerializeField]
        private Image m_background;
        [SerializeField]
        private GameObject m_levelFrame;
        [SerializeField]
        private LocalizedText m_levelText;
        [SerializeField]
        private GameObject m_stickyIndicator;

        public override void Initialize(DataObject data)
        {
            base.Initialize(data);
            ItemData itemData = data as ItemData;
            if (itemData != null)
            {
                // If no slot matches, or the slot has no icon, the current background sprite is
                // kept.
                SlotData slot = GameData.Instance.Slots.Find(element => element.Slot == itemData.Slot);
                if (slot != null && slot.Icon != null)
                {
                    m_background.sprite = slot.Icon;
                }
            }
        }

        public void SetMetaData(int level, bool sticky)
        {
            Level = level;
            Sticky = sticky;
            // Level 0 hides the frame, but the text is still set to "0".
            m_levelFrame.SetActive(level > 0);
            m_levelText.Text = $"{level}";
            m_stickyIndicator.SetActive(sticky);
        }
    }
}
