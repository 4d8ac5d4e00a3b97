/*
 * Speech bubble whose text comes from the data as either a LocID or a plain string. Any other data
 * leaves the field untouched.
 */
using UnityEngine;

namespace Landetor
{
    public class SpeechPopup: Popup
    {
        [SerializeField]
        private RectTransform m_background;

        [SerializeField]
        private LocalizedText m_textField;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);

            LocID locID = data as LocID;
            if (locID != null)
            {
                m_textField.LocID = locID;
            }
            else
            {
                string text = data as string;
                if (text != null)
                    m_textField.Text = text;
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // Runs after all Update calls each frame. The width tracks the text width plus 40
            // units of padding, and the height stays as set.
            m_background.sizeDelta = new Vector2(m_textField.Size.x + 40, m_background.sizeDelta.y);
        }
    }
}
