/*
 * A list entry that shows one status-effect or equipment entity in a status panel. Initialize
 * binds the entity, places the item at the given sibling index, picks a slot-specific background
 * for items, and subscribes to the entity's Proc event. Shutdown reverses this and moves the item
 * to the end of its siblings. Each Update refreshes level, sticky state, the value and level
 * texts, the fill bar and the indicators from the entity's StatusEffectExt and EquipmentExt. Proc
 * events and size changes drive the Animator only while the object is active in the hierarchy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class StatusPanelItem : UIListItem
    {
        public enum SizeType
        {
            Full,
            Compact,
        }

        [SerializeField]
        private Image m_background = null;
        [SerializeField]
        private Image m_icon = null;
        [SerializeField]
        private Image m_fill = null;
        [SerializeField]
        private GameObject m_disabledIndicator = null;
        [SerializeField]
        private LocalizedText m_text = null;
        [SerializeField]
        private LocalizedText m_levelText = null;
        [SerializeField]
        private GameObject m_stickyIndicator = null;

        /// <summary>
        /// Captures the prefab's background on the first Initialize, so a reused item can revert to
        /// it when the new item has no slot icon.
        /// </summary>
        private Sprite mDefaultBackgroundSprite = null;

        public Entity Entity { get; private set; }
        
        public void Initialize(Entity entity, int index)
        {
            // Reads entity.Data, so entity must not be null.
            base.Initialize(entity.Data);

            if (mDefaultBackgroundSprite == null)
            {
                mDefaultBackgroundSprite = m_background.sprite;
            }

            // have to do this here so that you can put statuspanelcomponent inside of UIListItem, super sketchy
            transform.SetSiblingIndex(index);

            gameObject.SetActive(true);
            
            Entity = entity;

            if (m_icon != null && Entity.Data != null)
            {
                m_icon.sprite = Entity.Data.Icon;

                ItemData itemData = Entity.Data as ItemData;
                if (itemData != null)
                {
                    // The background is reset first so that an item reused from a previous entity
                    // does not keep the old slot icon. The loop then applies the last slot entry
                    // that has a matching Slot and a non-null icon.
                    m_background.sprite = mDefaultBackgroundSprite;
                    foreach (SlotData slotData in GameData.Instance.Slots)
                    {
                        if (slotData.Slot == itemData.Slot && slotData.Icon != null)
                        {
                            m_background.sprite = slotData.Icon;
                        }
                    }
                }
            }

            Entity.RegisterEvent(EntityEvent.EventType.Proc, OnProc);
            // Runs one refresh at once so the item shows correct values on the frame it appears.
            Update();
        }

        public override void Shutdown()
        {
            base.Shutdown();

            if (Entity != null)
            {
                Entity.UnregisterEvent(EntityEvent.EventType.Proc, OnProc);
                Entity = null;
            }
            
            gameObject.SetActive(false);

            // have to do this here so that you can put statuspanelcomponent inside of UIListItem, super sketchy
            transform.SetAsLastSibling();
        }

        protected override void Update()
        {
            base.Update();

            if (Entity != null)
            {
                // Both texts are hidden on every refresh and shown again only when an extension
                // supplies a format, so stale text never stays on screen.
                m_text.gameObject.SetActive(false);
                m_levelText.gameObject.SetActive(false);

                StatusEffectExt statusEffect = Entity.GetExtension<StatusEffectExt>();
                if (statusEffect != null)
                {
                    Level = statusEffect.Level;
                    Sticky = statusEffect.Sticky;

                    if (!string.IsNullOrEmpty(statusEffect.UserDataFormat))
                    {
                        m_text.FormatText(statusEffect.UserDataFormat, (float)Entity.UserData);
                        m_text.gameObject.SetActive(true);
                    }
                    
                    if (!string.IsNullOrEmpty(statusEffect.LevelFormat))
                    {
                        // The level text appears for blessings and minor curses at any level, and
                        // for misc effects only above level 0.
                        if (statusEffect.IsBlessing ||
                            (statusEffect.IsCurse && statusEffect.IsMinor) ||
                            (statusEffect.IsMisc && statusEffect.Level > 0))
                        {
                            m_levelText.Text = string.Format(statusEffect.LevelFormat, statusEffect.Level);
                            m_levelText.gameObject.SetActive(true);
                        }
                    }
                    
                    // Duration takes precedence over cooldown. For example, DurationRatio 0 with
                    // CooldownRatio 0.4 fills the bar to 40%, and both at 0 empty it.
                    if (statusEffect.DurationRatio > 0f)
                    {
                        m_fill.fillAmount = statusEffect.DurationRatio;
                    }
                    else if (statusEffect.CooldownRatio > 0f)
                    {
                        m_fill.fillAmount = statusEffect.CooldownRatio;
                    }
                    else
                    {
                        m_fill.fillAmount = 0f;
                    }

                    if (m_disabledIndicator != null)
                    {
                        m_disabledIndicator.SetActive(statusEffect.Entity.IsDisabled);
                    }
                    
                    if (m_stickyIndicator != null)
                    {
                        m_stickyIndicator.SetActive(statusEffect.Sticky);
                    }
                }

                // Equipment is checked after the status effect, so for an entity with both
                // extensions the equipment text, zero fill and hidden sticky indicator win.
                EquipmentExt equipment = Entity.GetExtension<EquipmentExt>();
                if (equipment != null)
                {
                    if (!string.IsNullOrEmpty(equipment.UserDataFormat))
                    {
                        m_text.FormatText(equipment.UserDataFormat, (float)Entity.UserData);
                        m_text.gameObject.SetActive(true);
                    }
                    
                    m_fill.fillAmount = 0f;
                    
                    if (m_disabledIndicator != null)
                    {
                        m_disabledIndicator.SetActive(equipment.Entity.IsDisabled);
                    }

                    if (m_stickyIndicator != null)
                    {
                        m_stickyIndicator.SetActive(false);
                    }
                }
            }
        }

        public void SetSize(SizeType sizeType)
        {
            if (gameObject.activeInHierarchy)
            {
                // Skipped while inactive, and a size requested then is not applied until SetSize
                // is called again.
                Animator.SetBool("compact", sizeType == SizeType.Compact);
            }
        }

        private void OnProc(Entity target, EntityEvent entityEvent)
        {
            if (gameObject.activeInHierarchy)
            {
                Animator.SetTrigger("proc");
            }
        }
    }
}
