/*
 * A list entry whose icon pops from 1.5x to normal scale over 0.25 seconds each time it is
 * enabled, with a count badge that Initialize hides and ShowCount shows.
 */
using DG.Tweening;
using UnityEngine;

namespace Landetor
{
    public class StatsListItem : EntityListItem
    {
        [SerializeField]
        private LocalizedText m_countText;

        [SerializeField]
        private GameObject m_countFrame;

        protected override void OnEnable()
        {
            base.OnEnable();

            RectTransform rt = m_icon.GetComponent<RectTransform>();
            rt.localScale = Vector3.one * 1.5f;
            rt.DOScale(1.0f, 0.25f);
        }

        public override void Initialize(DataObject data)
        {
            base.Initialize(data);

            m_countFrame.SetActive(false);
        }

        public void ShowCount(int count)
        {
            m_countFrame.SetActive(true);

            // Sets Text directly rather than a LocID, so the number is shown as it is.
            m_countText.Text = string.Format("{0}", count);
        }
    }
}
