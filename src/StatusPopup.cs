/*
 * Status popup that shows localized text when the data is a LocID and leaves the text unchanged
 * otherwise.
 */
using UnityEngine;

namespace Landetor
{
    public class StatusPopup : Popup
    {
        [SerializeField]
        private LocalizedText m_text;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);

            LocID locID = data as LocID;
            if (locID != null)
            {
                m_text.LocID = locID;
            }
        }
    }
}
