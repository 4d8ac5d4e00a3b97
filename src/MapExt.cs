/*
 * Holds how an entity appears on the map: a hint flag set, an icon and a disabled switch. When the
 * entity's data changes and it has an item extension, the hint is rebuilt from the item's kind.
 * SetHint can also overwrite it directly.
 */
using UnityEngine;

namespace Landetor
{
    public class MapExt : Extension
    {
        [SerializeField]
        private bool m_disabled;

        /// <summary>
        /// This is a flags field, but OnDataChange sets at most one flag at a time.
        /// </summary>
        [EnumFlags]
        [SerializeField]
        private Room.MapHintType m_mapHint;

        [SerializeField]
        private Sprite m_icon;

        [BehaviorProperty]
        public bool Disabled
        {
            get
            {
                return m_disabled;
            }
            set
            {
                m_disabled = value;
            }
        }

        public Room.MapHintType MapHint
        {
            get
            {
                return m_mapHint;
            }
        }

        public Sprite Icon
        {
            get
            {
                return m_icon;
            }
        }

        public override void Initialize()
        {
            // The hint is not rebuilt at Initialize, so the serialized value stands until the
            // first data change.
            Entity.RegisterEvent(EntityEvent.EventType.DataChange, OnDataChange);
        }

        public void SetHint(Room.MapHintType hint)
        {
            m_mapHint = hint;
        }

        private void OnDataChange(Entity target, EntityEvent entityEvent)
        {
            ItemExt itemExt = Entity.GetExtension<ItemExt>();

            // Entities without an item extension keep their current hint.
            if (itemExt != null)
            {
                // Reset first so the result holds one item kind, or None if no check matches. A
                // relic wins over all other kinds; for the rest, the first true check in order
                // sets its flag.
                m_mapHint = Room.MapHintType.None;

                if (itemExt.IsRelic)
                {
                    m_mapHint |= Room.MapHintType.Relic;
                }
                else
                {
                    if (itemExt.IsPotion)
                    {
                        m_mapHint |= Room.MapHintType.Potion;
                    }
                    else if (itemExt.IsFood)
                    {
                        m_mapHint |= Room.MapHintType.Food;
                    }
                    else if (itemExt.IsKey)
                    {
                        m_mapHint |= Room.MapHintType.Key;
                    }
                    else if (itemExt.IsBomb)
                    {
                        m_mapHint |= Room.MapHintType.Bomb;
                    }
                    else if (itemExt.IsTalisman)
                    {
                        m_mapHint |= Room.MapHintType.Talisman;
                    }
                    else if (itemExt.IsArmorShard)
                    {
                        m_mapHint |= Room.MapHintType.ArmorShard;
                    }
                    else if (itemExt.IsBlessing)
                    {
                        m_mapHint |= Room.MapHintType.Blessing;
                    }
                }
            }
        }
    }
}
