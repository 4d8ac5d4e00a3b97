/*
 * Shows the icon of the item data behind the entity passed as data, at the sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class ResourcePopup : Popup
    {
        [SerializeField]
        private Image m_icon;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);
            Entity entity = (Entity)mData;
            ItemExt extension = entity.GetExtension<ItemExt>();
            m_icon.sprite = extension.Data.Icon;
            m_icon.SetNativeSize();
        }
    }
}
