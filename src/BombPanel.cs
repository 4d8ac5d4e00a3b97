/*
 * HUD panel for the entity's bomb equipment and ability. Initialize stores the entity, subscribes
 * to its equipment gain and loss events and shows any item already in the bomb slot; Shutdown
 * removes the subscriptions and drops both references. In between, Update redraws the ability
 * cooldown fill and the equipment's disabled indicator every frame, and the event handlers swap or
 * hide the icon when an item whose slot equals m_slot comes or goes.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

namespace Landetor
{
    public class BombPanel : MonoBehaviour, ITooltipable
    {
        [SerializeField]
        private Image m_bombIcon = null;

        [SerializeField]
        private Image m_bombCooldown = null;

        [SerializeField]
        private GameObject m_disabledIndicator = null;

        /// <summary>
        /// Slot name compared with each gained or lost item's slot; the initial lookup and the
        /// tooltip ask for the "bomb" slot by name instead.
        /// </summary>
        [SlotAttribute, SerializeField]
        private string m_slot = null;

        private Entity mEntity;
        /// <summary>
        /// Entity currently equipped in the bomb slot, or null; Update reads its disabled state
        /// each frame.
        /// </summary>
        private Entity mBombEquipment;

        #region ITooltipable

        /// <summary>
        /// Tooltip data comes from whatever sits in the "bomb" slot at index 0 at the moment it is
        /// asked, or null when there is no inventory or nothing equipped.
        /// </summary>
        public DataObject Data
        {
            get
            {
                InventoryExt inventoryExt = mEntity.GetExtension<InventoryExt>();
                if (inventoryExt != null)
                {
                    EquipmentExt equipmentExt = inventoryExt.GetEquipment("bomb", 0);
                    if (equipmentExt != null)
                    {
                        return equipmentExt.Entity.Data;
                    }
                }
                return null;
            }
        }

        public LocID LocID
        {
            get { return Localizer.InvalidLocID; }
        }

        public int Level
        {
            get { return 0; }
        }

        public bool Sticky
        {
            get { return false; }
        }

        #endregion

        public void Initialize(Entity entity)
        {
            mEntity = entity;
            mEntity.RegisterEvent(EntityEvent.EventType.GainsEquipment, OnGainsEquipment);
            mEntity.RegisterEvent(EntityEvent.EventType.LosesEquipment, OnLosesEquipment);

            InventoryExt inventoryExt = mEntity.GetExtension<InventoryExt>();
            if (inventoryExt != null)
            {
                EquipmentExt equipmentExt = inventoryExt.GetEquipment("bomb", 0);
                if (equipmentExt != null)
                {
                    SetBombIcon(equipmentExt.Entity.Data);
                    mBombEquipment = equipmentExt.Entity;
                }
            }
        }

        /// <summary>
        /// Must pair with Initialize, passing the same handlers, so the entity stops calling into
        /// this panel.
        /// </summary>
        public void Shutdown()
        {
            mEntity.UnregisterEvent(EntityEvent.EventType.GainsEquipment, OnGainsEquipment);
            mEntity.UnregisterEvent(EntityEvent.EventType.LosesEquipment, OnLosesEquipment);
            mBombEquipment = null;
            mEntity = null;
        }

        // Events

        private void Update()
        {
            // Update can run while no entity is set, before Initialize or after Shutdown, so each
            // read is guarded.
            if (mEntity != null)
            {
                CasterExt casterExt = mEntity.GetExtension<CasterExt>();
                if (casterExt != null)
                {
                    AbilityExt bombExt = casterExt.GetAbility("bomb");
                    if (bombExt != null)
                    {
                        m_bombCooldown.fillAmount = bombExt.CooldownRatio;
                    }
                }
            }

            if (mBombEquipment != null)
            {
                m_disabledIndicator.SetActive(mBombEquipment.IsDisabled);
            }
        }

        private void OnGainsEquipment(Entity target, EntityEvent entityEvent)
        {
            EntityEvent.GainsEquipment e = (EntityEvent.GainsEquipment)entityEvent;
            ItemData data = e.Equipment.Data as ItemData;

            // Items without ItemData, or in any other slot, are ignored.
            if (data != null && data.Slot == m_slot)
            {
                SetBombIcon(data);
                mBombEquipment = e.Equipment;
            }
        }

        private void OnLosesEquipment(Entity target, EntityEvent entityEvent)
        {
            EntityEvent.LosesEquipment e = (EntityEvent.LosesEquipment)entityEvent;
            ItemData data = e.Equipment.Data as ItemData;

            if (data != null && data.Slot == m_slot)
            {
                m_bombIcon.gameObject.SetActive(false);
                mBombEquipment = null;
            }
        }

        // Methods

        private void SetBombIcon(EntityData data)
        {
            m_bombIcon.gameObject.SetActive(true);
            // Icon and cooldown overlay share the sprite, so the fill is drawn over the same
            // shape; only the icon is resized to the sprite's native size.
            m_bombIcon.sprite = m_bombCooldown.sprite = data.Icon;
            m_bombIcon.SetNativeSize();
        }
    }
}
