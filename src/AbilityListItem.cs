/*
 * Fills a familiar-ability row from the ability's name and description localization IDs,
 * activating the row and tinting both texts with the locked color when asked.
 */
using UnityEngine;

namespace Landetor
{
    public class AbilityListItem : MonoBehaviour
    {
        [SerializeField]
        private LocalizedUIText m_name;
        [SerializeField]
        private LocalizedUIText m_description;
        [SerializeField]
        private Color m_lockedColor;

        public void Initialize(FamiliarData.AbilityData ability, bool locked)
        {
            gameObject.SetActive(true);
            m_name.LocID = ability.name;
            m_description.LocID = ability.description;
            // An unlocked ability leaves the texts' current color untouched.
            if (locked)
            {
                m_name.Color = m_lockedColor;
                m_description.Color = m_lockedColor;
            }
        }
    }
}
