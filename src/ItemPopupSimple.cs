/*
 * Shows only an item's icon, taken from the ItemExt data of the entity passed as data.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class ItemPopupSimple : Popup
    {
        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);
            Entity entity = data as Entity;

            if (entity != null)
            {
                ItemExt itemExt = entity.GetExtension<ItemExt>();
                if (itemExt != null && itemExt.Data != null)
                {
                    // The icon goes on the first Image found among this popup's children and is
                    // resized to the sprite.
                    Image image = GetComponentInChildren<Image>();
                    image.sprite = itemExt.Data.Icon;
                    image.SetNativeSize();
                }
            }
        }
    }
}
