/*
 * Lists every entry of the game's curse collection and shows the selected one in an info panel.
 * Initialize clones the template row per entry, sends both click and focus to the panel, then
 * destroys the template and forces a layout pass; focusing a row also tweens the scroll view
 * toward it.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

namespace Landetor
{
    public class CurseChapter : Chapter
    {
        [SerializeField]
        private RectTransform m_content = null;

        [SerializeField]
        private EntityListItem m_itemTemplate = null;

        [SerializeField]
        private ScrollRect m_scrollRect = null;

        [SerializeField]
        private ItemInfoPanel m_infoPanel = null;

        public override void Initialize(Entity avatar)
        {
            foreach (var item in GameData.Instance.CurseCollection)
            {
                EntityData entityData = item as EntityData;
                EntityListItem listItem = Instantiate(m_itemTemplate, m_content, false);
                listItem.Initialize(entityData);
                listItem.OnClicked.AddListener(OnClick);
                listItem.OnFocused.AddListener(OnClick);
                listItem.OnFocused.AddListener(OnFocus);

                if (m_focus == null)
                {
                    m_focus = listItem.gameObject;
                }
            }

            Destroy(m_itemTemplate.gameObject);

            LayoutRebuilder.ForceRebuildLayoutImmediate(m_content);
        }

        private void OnClick(UIButton button)
        {
            UIListItem listItem = button as UIListItem;
            m_infoPanel.Initialize(listItem.Data as EntityData, GameData.Instance.CurseCollection);
        }

        private void OnFocus(UIButton button)
        {
            RectTransform rectTransform = button.GetComponent<RectTransform>();
            float scrollPosition = 1f;
            // Depth of the row's bottom edge past one viewport height; zero or less means the row
            // is on the first screen and the list stays at the top (1).
            float listPosition = -(rectTransform.offsetMin.y + m_scrollRect.viewport.sizeDelta.y);
            if (listPosition > 0)
            {
                // Example: offsetMin.y -700, viewport 400, content 1400 gives 300 / 1000 + 0.2 =
                // 0.5, so the view tweens to 0.5.
                float percentage = Mathf.Clamp01(listPosition / (m_scrollRect.content.sizeDelta.y - m_scrollRect.viewport.sizeDelta.y) + 0.2f);
                scrollPosition = 1f - percentage;
            }

            m_scrollRect.DOVerticalNormalizedPos(scrollPosition, 0.1f);
        }
    }
}
