/*
 * Shows the combo for the item entity passed as data: the item's own icon, its combo piece icon
 * and the combo result icon, with the result's display name as text. Initialize pauses the
 * simulation and Shutdown unpauses it, so the game stays frozen while this popup is open.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class ItemComboPopup : Popup
    {
        [SerializeField]
        private LocalizedText m_text = null;

        [SerializeField]
        private Image m_icon = null;

        [SerializeField]
        private Image m_icon2 = null;

        [SerializeField]
        private Image m_icon3 = null;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);
            Entity entity = data as Entity;
            if (entity != null)
            {
                ItemExt itemExt = entity.GetExtension<ItemExt>();
                // Without an ItemExt or its data, the text and icons keep their prefab values, but
                // the simulation below is still paused.
                if (itemExt != null && itemExt.Data != null)
                {
                    m_text.LocID = itemExt.Data.ComboResult.DisplayName;
                    m_icon.sprite = itemExt.Data.Icon;
                    // Each icon is resized to its sprite's own pixel size, so the three sprites
                    // may show at different sizes.
                    m_icon.SetNativeSize();
                    m_icon2.sprite = itemExt.Data.ComboPiece.Icon;
                    m_icon2.SetNativeSize();
                    m_icon3.sprite = itemExt.Data.ComboResult.Icon;
                    m_icon3.SetNativeSize();
                }
            }

            Game.Instance.Simulation.Pause();
        }

        public override void Shutdown()
        {
            base.Shutdown();
            Game.Instance.Simulation.Unpause();
        }
    }
}
