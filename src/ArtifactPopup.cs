/*
 * Shows an item entity's icon (twice, at native size), its name and its flavor text in a popup,
 * and pauses the simulation until the popup shuts down. Initialize fills these fields only when
 * the data is an Entity whose ItemExt carries Data; otherwise the prefab's content stays as it is.
 * The content panel is mirrored away from the edge when the popup sits far right or high up, and
 * Shutdown unpauses the simulation, so Initialize and Shutdown must be called in pairs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class ArtifactPopup : Popup
    {
        [SerializeField]
        private Image m_icon;

        [SerializeField]
        private Image m_iconLarge;

        [SerializeField]
        private LocalizedText m_nameText;

        [SerializeField]
        private LocalizedText m_flavorText;

        [SerializeField]
        private RectTransform m_content;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);

            Entity dataEnt = data as Entity;
            if (dataEnt != null)
            {
                ItemExt itemExt = dataEnt.GetExtension<ItemExt>();
                if (itemExt != null && itemExt.Data != null)
                {
                    m_icon.sprite = itemExt.Data.Icon;
                    m_icon.SetNativeSize();

                    m_iconLarge.sprite = itemExt.Data.Icon;
                    m_iconLarge.SetNativeSize();

                    m_nameText.LocID = itemExt.Data.DisplayName;
                    m_flavorText.LocID = itemExt.Data.Flavor;
                }
            }

            // When the popup's anchored x is above 200, the content's x offset is negated so the
            // panel opens toward the other side; an offset of 150 becomes -150. The y check below
            // works the same way on its own axis.
            if (RectTransform.anchoredPosition.x > 200.0f)
            {
                m_content.anchoredPosition = new Vector2(-m_content.anchoredPosition.x, m_content.anchoredPosition.y);
            }

            if (RectTransform.anchoredPosition.y > 200.0f)
            {
                m_content.anchoredPosition = new Vector2(m_content.anchoredPosition.x, -m_content.anchoredPosition.y);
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
