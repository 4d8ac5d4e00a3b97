/*
 * List row that, after the base stores the data, shows the icon of its EntityData.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class EntityListItem : UIListItem
    {
        [SerializeField]
        protected Image m_icon;

        public override void Initialize(DataObject data)
        {
            base.Initialize(data);
            m_icon.sprite = (Data as EntityData).Icon;
        }
    }
}
