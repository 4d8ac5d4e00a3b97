/*
 * Builds a bestiary page with one list entry per enemy in GameData's enemy collection. Clicking or
 * focusing an entry fills the info panel with that enemy. Focusing an entry also tweens the scroll
 * view so the entry stays in view. Initialize clones the template once per enemy, destroys the
 * template, and forces a layout pass so OnFocus reads final positions.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using DG.Tweening;

namespace Landetor
{
    public class BestiaryChapter : Chapter
    {
        public override void Initialize (Entity avatar)
        {
            foreach (DataObject data in GameData.Instance.EnemyCollection)
            {
                EntityData entityData = data as EntityData;

                // The clone is parented under m_content with worldPositionStays false, so it takes
                // local coordinates under the content rather than keeping the template's world
                // position.
                EntityListItem button = Instantiate<EntityListItem>(m_itemTemplate, m_content, false);
                button.Initialize(entityData);
                button.OnClicked.AddListener(OnClick);
                // Focusing an entry both fills the info panel and scrolls the view; clicking only
                // fills the panel.
                button.OnFocused.AddListener(OnClick);
                button.OnFocused.AddListener(OnFocus);

                // Only the first entry created becomes the default focus, and only when no focus
                // object was assigned beforehand; Chapter.Active selects it when the page
                // activates.
                if(m_focus == null)
                {
                    m_focus = button.gameObject;
                }
            }

            // Once the template is destroyed, later clones cannot be made from it, so the list is
            // built a single time per chapter instance.
            Destroy(m_itemTemplate.gameObject);

            LayoutRebuilder.ForceRebuildLayoutImmediate(m_content);
        }

        private void OnClick(UIButton button)
        {
            UIListItem item = button as UIListItem;

            m_infoPanel.Initialize(item.Data as EntityData, GameData.Instance.EnemyCollection);
        }

        private void OnFocus(UIButton button)
        {
            RectTransform rect = button.GetComponent<RectTransform>();

            float scrollPos = 1f;

            // 20% buffer
            float buffer = -(rect.offsetMin.y + m_scrollRect.viewport.sizeDelta.y);

            if (buffer > 0)
            {
                // Worked example: a 400-high viewport, 1000-high content and an entry whose bottom
                // offset is -500 give buffer 100 and percent 100/600 + 0.2 ≈ 0.37, so the view
                // scrolls to about 0.63. A bottom offset of -300 gives a negative buffer, and the
                // view stays at the top (1).
                float percent = Mathf.Clamp01(buffer / (m_scrollRect.content.sizeDelta.y - m_scrollRect.viewport.sizeDelta.y) + 0.2f);
                scrollPos = 1f - percent;
            }

            m_scrollRect.DOVerticalNormalizedPos(scrollPos, 0.1f);
        }

        [SerializeField]
        private RectTransform m_content;

        [SerializeField]
        private EntityListItem m_itemTemplate;

        [SerializeField]
        private ScrollRect m_scrollRect;

        [SerializeField]
        private EnemyInfoPanel m_infoPanel;
    }
}
