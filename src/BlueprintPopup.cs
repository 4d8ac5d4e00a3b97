/*
 * Shows the blueprint behind an item entity: a title built from a localized format string and the
 * blueprint's name, plus the blueprint's flavor text, portrait and icon, the item's own name and
 * icon, and a rare background. Initialize looks up the BlueprintData for the item's data. The
 * blueprint fields are filled only when that data exists, while the item name and icon are set
 * whenever the entity has ItemExt data. As in the artifact popup, the content is mirrored past a
 * 200-unit anchor position, and the simulation is paused by Initialize and unpaused by Shutdown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class BlueprintPopup : Popup
    {
        [SerializeField]
        private LocalizedText m_titleText;

        [SerializeField]
        private LocalizedText m_nameText;

        [SerializeField]
        private LocalizedText m_flavorText;

        [SerializeField]
        private Image m_icon;

        [SerializeField]
        private Image m_background;

        [SerializeField]
        private Sprite m_rareBackgroundSprite;

        [SerializeField]
        private Image m_blueprintIcon;

        [SerializeField]
        private Image m_blueprintIcon2;

        [SerializeField]
        private RectTransform m_content;

        [SerializeField]
        private LocID m_titleLocID;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);

            Entity dataEnt = data as Entity;
            if (dataEnt != null)
            {
                ItemExt itemExt = dataEnt.GetExtension<ItemExt>();
                if (itemExt != null && itemExt.Data != null)
                {
                    BlueprintData blueprintData = GameData.Instance.GetBlueprintData(itemExt.Data);
                    if (blueprintData != null)
                    {
                        // Rare items use the blueprint's secondary display name and other items
                        // use the primary one. The localized name then becomes the argument of the
                        // title format string in m_titleLocID.
                        m_titleText.Text = Localizer.instance.FormatLocString(m_titleLocID, Localizer.instance.GetLocString(itemExt.Data.Rarity == EntityData.RarityType.Rare ? blueprintData.DisplayNameSecondary : blueprintData.DisplayName));

                        // Once the item's data reports it as unlocked, the secondary flavor text
                        // is shown instead.
                        m_flavorText.LocID = itemExt.Data.IsUnlocked ? blueprintData.FlavorSecondary : blueprintData.Flavor;

                        m_blueprintIcon.sprite = blueprintData.Portrait;
                        m_blueprintIcon2.sprite = blueprintData.Icon;

                        // The offset is added rather than assigned, so the icon moves relative to
                        // where it already sits; an offset of (0, 10) moves it 10 units up from
                        // its current position.
                        m_icon.rectTransform.anchoredPosition += blueprintData.Offset;
                    }

                    m_nameText.LocID = itemExt.Data.DisplayName;
                    m_icon.sprite = itemExt.Data.Icon;

                    // Only Rare swaps in the rare background; other rarities keep the serialized
                    // sprite.
                    if (itemExt.Data.Rarity == EntityData.RarityType.Rare)
                    {
                        m_background.sprite = m_rareBackgroundSprite;
                    }
                }
            }

            // The content is mirrored on each axis whose anchored position is above 200, the same
            // as in the artifact popup.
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
