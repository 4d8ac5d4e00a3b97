/*
 * Shows an entity's portrait, keeping the icon hidden until the token is discovered.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class TokenListItem : MonoBehaviour
    {
        [SerializeField]
        protected Image m_icon;

        public void Initialize(DataObject data, bool discovered)
        {
            m_icon.sprite = (data as EntityData).Portrait;
            m_icon.gameObject.SetActive(discovered);
        }
    }
}
