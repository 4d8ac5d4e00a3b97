/*
 * Holds inspector-set data for a weapon, armor or accessory and exposes it through lowercase
 * read-only properties marked Bindable.
 */
using UnityEngine;

namespace Landetor
{
    /// <summary>
    /// Derives from DataObject directly rather than EntityData, so it keeps its own icon and name
    /// fields and has no rarity or discovery state.
    /// </summary>
    public class EquipmentData : DataObject
    {
        public enum EquipmentType
        {
            Weapon,
            Armor,
            Accessory
        }

        [SerializeField]
        private EquipmentType m_type;
        [SerializeField]
        private Sprite m_icon;
        [SerializeField]
        private LocID m_displayName;
        [SerializeField]
        private LocID m_description;
        [SerializeField]
        private LocID m_descriptionExt;

        [Bindable]
        public EquipmentType type { get { return m_type; } }
        [Bindable]
        public Sprite icon { get { return m_icon; } }
        [Bindable]
        public LocID displayName { get { return m_displayName; } }
        [Bindable]
        public LocID description { get { return m_description; } }
        [Bindable]
        public LocID descriptionExt { get { return m_descriptionExt; } }
    }
}
