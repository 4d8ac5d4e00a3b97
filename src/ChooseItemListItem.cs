/*
 * Item choice icon that fades in over 0.25 s on Initialize; Shutdown fades it out but leaves it
 * active.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class ChooseItemListItem : MonoBehaviour
    {
        [SerializeField]
        private Image m_icon;
        [SerializeField]
        private CanvasGroup m_canvasGroup;

        public ItemData Item { get; private set; }

        public void Initialize(ItemData itemData)
        {
            Item = itemData;
            gameObject.SetActive(true);
            m_canvasGroup.DOFade(1f, 0.25f);
            // The tween reads its start alpha on its first update, so zeroing alpha here makes it
            // fade up from 0.
            m_canvasGroup.alpha = 0f;
            m_icon.sprite = Item.Icon;
            m_icon.SetNativeSize();
        }

        public void Shutdown()
        {
            m_canvasGroup.DOFade(0f, 0.25f);
        }
    }
}
