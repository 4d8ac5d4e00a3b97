/*
 * Detail panel for one item entry. Initialize fills the icon, number, cost texts, name,
 * description and flavor from the ItemData, showing placeholder text and hiding details while the
 * item is undiscovered, and skips optional fields left unassigned. Subclasses extend it through
 * the virtual Initialize and the protected icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class ItemInfoPanel : MonoBehaviour
    {
        [SerializeField]
        protected Image m_icon;
        [SerializeField]
        private LocalizedText m_nameText;
        [SerializeField]
        private LocalizedText m_descriptionText;
        [SerializeField]
        private LocalizedText m_flavorText;
        [SerializeField]
        private LocalizedText m_itemNumberText;
        [SerializeField]
        private LocalizedText m_unlockCostText;
        [SerializeField]
        private LocalizedText m_purchaseCostText;
        [SerializeField]
        private LocalizedText m_foundCountText;
        [SerializeField]
        private GameObject m_undiscoveredIndicator;
        [SerializeField]
        private GameObject m_unlockIndicator;
        [SerializeField]
        private Color m_undiscoveredColor;
        [SerializeField]
        private LocID m_undiscoveredNameLocID;

        public virtual void Initialize(EntityData data, DataObjectCollection source)
        {
            // Expects ItemData; the code below uses the cast result without a null check.
            ItemData itemData = data as ItemData;
            // The item icon stays tinted with the undiscovered color until the item is discovered.
            m_icon.sprite = itemData.Icon;
            m_icon.color = itemData.IsDiscovered ? Color.white : m_undiscoveredColor;
            // 1-based position in the source list; an item that is not in the list shows 0.
            int itemNumber = source.IndexOf(itemData) + 1;
            m_itemNumberText.Text = $"{itemNumber}";
            // A discovered item with no unlock cost shows "-", and an undiscovered item shows the
            // placeholder name text.
            if (m_unlockCostText != null)
            {
                string unlockCostText = ResourceManager.ToString(itemData.GetCosts(CostExt.CostType.Unlock), 1f, ResourceManager.kEmpty, ResourceManager.kEmpty);
                m_unlockCostText.Text = itemData.IsDiscovered ? (string.IsNullOrEmpty(unlockCostText) ? "-" : unlockCostText) : Localizer.instance.GetLocString(m_undiscoveredNameLocID);
            }
            // Follows the same rules as the unlock cost, applied to purchase costs.
            if (m_purchaseCostText != null)
            {
                string purchaseCostText = ResourceManager.ToString(itemData.GetCosts(CostExt.CostType.Purchase), 1f, ResourceManager.kEmpty, ResourceManager.kEmpty);
                m_purchaseCostText.Text = itemData.IsDiscovered ? (string.IsNullOrEmpty(purchaseCostText) ? "-" : purchaseCostText) : Localizer.instance.GetLocString(m_undiscoveredNameLocID);
            }
            if (m_foundCountText != null)
            {
                m_foundCountText.Text = $"{0}";
            }
            m_nameText.Text = $"{Localizer.instance.GetLocString(itemData.IsDiscovered ? itemData.DisplayName : m_undiscoveredNameLocID)}";
            // For an undiscovered item, the description and flavor are cleared and hidden.
            m_descriptionText.LocID = itemData.IsDiscovered ? itemData.Description : Localizer.InvalidLocID;
            m_descriptionText.gameObject.SetActive(itemData.IsDiscovered);
            m_flavorText.LocID = itemData.IsDiscovered ? itemData.Flavor : Localizer.InvalidLocID;
            m_flavorText.gameObject.SetActive(itemData.IsDiscovered);
            m_undiscoveredIndicator.SetActive(!itemData.IsDiscovered);
            // Optional; shown for items that are discovered but still locked.
            if (m_unlockIndicator)
            {
                m_unlockIndicator.SetActive(itemData.IsDiscovered && !itemData.IsUnlocked);
            }
        }
    }
}
