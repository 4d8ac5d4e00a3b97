/*
 * Tints a list entry's icon by discovery state, white when the entity data is discovered and the
 * undiscovered color otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class DiscoverableListItem : EntityListItem
    {
        [SerializeField]
        private Color m_undiscoveredColor = Color.black;

        [SerializeField]
        private GameObject m_unlockIndicator;

        public override void Initialize(DataObject data)
        {
            base.Initialize(data);

            EntityData entityData = data as EntityData;

            m_icon.color = (entityData.IsDiscovered ? Color.white : m_undiscoveredColor);

            // The unlock indicator is optional; when it is present, it shows only for entries that
            // are discovered but not yet unlocked.
            if (m_unlockIndicator != null)
            {
                m_unlockIndicator.SetActive(entityData.IsDiscovered && !entityData.IsUnlocked);
            }
        }
    }
}
