/*
 * Shows the crown icon matching the player's streak upgrade value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class CrownPopup : Popup
    {
        [SerializeField]
        private Image m_icon;

        [SerializeField]
        [Upgrade]
        private string m_streakUpgrade;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);
            int upgradeValue = GameData.Instance.GetUpgradeValue(m_streakUpgrade);
            // The loop stops at the first crown whose UserData exceeds the upgrade value, so the
            // icon ends as the last crown reached. For example, thresholds 0, 3, 6 with value 4
            // show the threshold-3 crown.
            foreach (ItemData crownCollection in GameData.Instance.CrownCollection)
            {
                if (crownCollection.UserData > upgradeValue)
                {
                    break;
                }
                m_icon.sprite = crownCollection.Icon;
                m_icon.SetNativeSize();
            }
        }
    }
}
