/*
 * Fills an entity tooltip's text lines from its owner. An owner with a valid LocID gets a tooltip
 * that shows only the name. Otherwise the owner's Data is read as EntityData, and an upgrade that
 * is not yet discovered shows only the undiscovered line and the sticky line. A discovered entry
 * gets its name, description and flavor, and an item also gets a slot line colored from the
 * matching slot entry. Every text field is null-checked, so a prefab may leave any of them out.
 */
using UnityEngine;

namespace Landetor
{
    public class EntityTooltip : Tooltip
    {
        [SerializeField]
        private LocalizedText m_nameText = null;
        [SerializeField]
        private LocalizedText m_slotText = null;
        [SerializeField]
        private LocalizedText m_descriptionText = null;
        [SerializeField]
        private LocalizedText m_flavorText = null;
        [SerializeField]
        private LocalizedText m_undiscoveredText = null;
        [SerializeField]
        private LocalizedText m_stickyText = null;

        public override void Initialize(UITooltipable owner)
        {
            base.Initialize(owner);

            // A direct LocID takes precedence over entity data: the name line is shown and every
            // other line is hidden.
            if (owner.LocID != Localizer.InvalidLocID)
            {
                if (m_nameText != null)
                {
                    m_nameText.gameObject.SetActive(true);
                    m_nameText.LocID = owner.LocID;
                }
                if (m_slotText != null)
                {
                    m_slotText.gameObject.SetActive(false);
                }
                if (m_descriptionText != null)
                {
                    m_descriptionText.gameObject.SetActive(false);
                }
                if (m_flavorText != null)
                {
                    m_flavorText.gameObject.SetActive(false);
                }
                if (m_undiscoveredText != null)
                {
                    m_undiscoveredText.gameObject.SetActive(false);
                }
                if (m_stickyText != null)
                {
                    m_stickyText.gameObject.SetActive(false);
                }
            }
            else 
            {
                EntityData entityData = owner.Data as EntityData;
                if (entityData is UpgradeData)
                {
                    UpgradeData upgradeData = entityData as UpgradeData;
                    // An upgrade counts as discovered when the owner has a level or the upgrade's
                    // UserData is 0. For example, Level 0 with UserData 2 is undiscovered, while
                    // Level 0 with UserData 0 is shown.
                    bool discovered = owner.Level > 0 || upgradeData.UserData == 0;
                    if (m_undiscoveredText != null)
                    {
                        m_undiscoveredText.gameObject.SetActive(!discovered);
                    }
                    if (m_nameText != null)
                    {
                        m_nameText.gameObject.SetActive(discovered);
                    }
                    if (m_slotText != null)
                    {
                        m_slotText.gameObject.SetActive(discovered);
                    }
                    if (m_descriptionText != null)
                    {
                        m_descriptionText.gameObject.SetActive(discovered);
                    }
                    if (m_flavorText != null)
                    {
                        m_flavorText.gameObject.SetActive(discovered);
                    }
                    if (m_stickyText != null)
                    {
                        m_stickyText.gameObject.SetActive(owner.Sticky);
                    }
                    // Undiscovered upgrades stop here, so their name, description and flavor are
                    // never filled in.
                    if (!discovered)
                    {
                        return;
                    }
                }
                
                // For entities that are not upgrades, the active state of the name, description
                // and flavor lines is left unchanged; only the slot and sticky lines are set
                // below.
                if (m_nameText != null)
                {
                    m_nameText.LocID = entityData.DisplayName;
                }
                if (m_slotText != null)
                {
                    // Hidden by default and shown again only when the owner is an item and a slot
                    // entry matches its Slot.
                    m_slotText.gameObject.SetActive(false);
                    ItemData itemData = owner.Data as ItemData;
                    if (itemData != null)
                    {
                        // Find returns the first slot entry with a matching Slot, or null when
                        // none matches.
                        SlotData slotData = GameData.Instance.Slots.Find((element) => { return element.Slot == itemData.Slot; });
                        if (slotData != null)
                        {
                            // Blessings and minor curses show the owner's level formatted into the
                            // slot string; other items use the plain localized slot name.
                            if (itemData.IsBlessing || (itemData.IsCurse && itemData.IsMinor))
                            {
                                m_slotText.Text = Localizer.instance.FormatLocString(slotData.LocID, owner.Level);
                            }
                            else
                            {
                                m_slotText.LocID = slotData.LocID;
                            }
                            m_slotText.Color = slotData.Color;
                            m_slotText.gameObject.SetActive(true);
                        }
                    }
                }
                if (m_descriptionText != null)
                {
                    m_descriptionText.LocID = entityData.Description;
                }
                if (m_flavorText != null)
                {
                    m_flavorText.LocID = entityData.Flavor;
                }
                if (m_stickyText != null)
                {
                    m_stickyText.gameObject.SetActive(owner.Sticky);
                }
            }
        }
    }
}
