/*
 * Shows the name and icon of the item entity passed as data and pauses the simulation when opened.
 * Shutdown is not overridden here; Unpause is the public counterpart to that pause.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class ItemPopup : Popup
    {
        [SerializeField]
        private LocalizedText m_text = null;

        [SerializeField]
        private Image m_icon = null;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);
            Entity entity = data as Entity;
            if (entity != null)
            {
                ItemExt itemExt = entity.GetExtension<ItemExt>();
                if (itemExt != null && itemExt.Data != null)
                {
                    m_text.LocID = itemExt.Data.DisplayName;
                    m_icon.sprite = itemExt.Data.Icon;
                    m_icon.SetNativeSize();
                }
            }

            // Pausing happens even when data is not an item entity.
            Game.Instance.Simulation.Pause();
        }

        public void Unpause()
        {
            Game.Instance.Simulation.Unpause();
        }
    }
}
