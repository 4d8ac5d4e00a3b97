/*
 * Dialogue box built on TalkPopupBase that shows the speaker's name and portrait and tweens its
 * height to fit the text. It shows yes/no controls while a question is waiting and continue
 * controls otherwise. Initialize records the box and text heights as the baseline and subscribes
 * to text changes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class TalkPopup : TalkPopupBase
    {
        [SerializeField]
        private Image m_icon;

        [SerializeField]
        private LocalizedText m_nameText;

        [SerializeField]
        private GameObject m_yesNoContainer;

        [SerializeField]
        private GameObject m_moreContainer;

        [SerializeField]
        private float m_resizeSpeed;

        private float mDefaultHeight;
        private float mDefaultTextHeight;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);

            m_yesNoContainer.SetActive(false);
            m_moreContainer.SetActive(false);

            // Baseline heights for OnTextChanged: the box grows from these by however much the
            // text outgrows its default height.
            mDefaultHeight = RectTransform.sizeDelta.y;
            mDefaultTextHeight = m_textField.GetComponent<RectTransform>().sizeDelta.y;

            m_textField.OnTextChanged += OnTextChanged;
        }

        protected override void Update()
        {
            base.Update();
            m_yesNoContainer.SetActive(IsWaitingForAnswer);
            m_moreContainer.SetActive(!IsWaitingForAnswer);
        }

        public override void SetData(string text, Entity target)
        {
            base.SetData(text, target);

            m_nameText.LocID = target.Data.DisplayName;
            m_icon.sprite = target.Data.Portrait;
            m_icon.SetNativeSize();
        }

        private void OnTextChanged()
        {
            // Lifts the visible-character limit before Size is read.
            m_textField.MaxVisibleCharacters = 99999;

            // For example, with a box of 200 and text of 60 by default, text now 90 tall tweens
            // the box to 230 over m_resizeSpeed seconds. Text at or under the default height
            // returns the box to 200.
            if (m_textField.Size.y > mDefaultTextHeight)
                RectTransform.DOSizeDelta(new Vector2(RectTransform.sizeDelta.x, mDefaultHeight + (m_textField.Size.y - mDefaultTextHeight)), m_resizeSpeed);
            else
                RectTransform.DOSizeDelta(new Vector2(RectTransform.sizeDelta.x, mDefaultHeight), m_resizeSpeed);
        }
    }
}
