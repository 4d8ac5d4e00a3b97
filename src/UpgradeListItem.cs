/*
 * A list entry for upgrade data that shows a level badge when the data asks for one or when
 * m_forceShowLevel is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class UpgradeListItem : EntityListItem
    {
        [SerializeField]
        private Color m_missingUpgradeColor = Color.black;

        [SerializeField]
        private GameObject m_levelFrame;

        [SerializeField]
        private LocalizedText m_levelText;

        [SerializeField]
        private bool m_forceShowLevel;

        public override void Initialize(DataObject data)
        {
            base.Initialize(data);

            UpgradeData upgradeData = data as UpgradeData;

            m_levelFrame.SetActive(upgradeData.ShowLevel || m_forceShowLevel);
        }

        public void SetLevel(int level)
        {
            Level = level;

            // A level of 0 or below tints the icon with the missing color, and any positive level
            // shows it white. The number is written even at 0.
            m_icon.color = (Level > 0 ? Color.white : m_missingUpgradeColor);
            m_levelText.Text = string.Format("{0}", Level);
        }
    }
}
