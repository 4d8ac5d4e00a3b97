/*
 * Lists the owner's items, filtered by a hint mask and an altar rule, on a radial layout that can
 * be spun and paged, and closes with the chosen item. Initialize fills the shared static item
 * list, adds page indicators and populates the first page, or shows a reminder when nothing
 * matches. Each frame, Update shows the selected entry's name, cost, slot, description and flavor
 * text. PageLeft and PageRight wrap around and rebuild the page through PopulateData, and Choose
 * stores Item and closes with the confirm hint. The simulation is paused from Initialize until
 * Shutdown.
 */
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class ChooseItemPopup : Popup
    {
        /// <summary>
        /// Popup input. hint is a bit mask that items must overlap, costType picks which cost to
        /// show (zero hides it), costModifierKeys go to cost formatting, optional allows
        /// cancelling, and altar limits the list to items allowed on an altar.
        /// </summary>
        public class ChooseItemData
        {
            public ItemData.ItemHint hint;

            public CostExt.CostType costType;

            public List<string> costModifierKeys;

            public bool optional;

            public bool altar;

            public ChooseItemData(ItemData.ItemHint hint, CostExt.CostType costType, List<string> costModifierKeys, bool optional, bool altar)
            {
                this.hint = hint;
                this.costType = costType;
                this.costModifierKeys = costModifierKeys;
                this.optional = optional;
                this.altar = altar;
            }
        }

        [SerializeField]
        private RadialLayoutGroup m_container;

        [SerializeField]
        private ChooseItemListItem m_listItemTemplate;

        [SerializeField]
        private GameObject m_content;

        [SerializeField]
        private Image m_target;

        [SerializeField]
        private LocalizedText m_nameText;

        [SerializeField]
        private LocalizedText m_costText;

        [SerializeField]
        private LocalizedText m_slotText;

        [SerializeField]
        private LocalizedText m_descriptionText;

        [SerializeField]
        private LocalizedText m_flavorText;

        [SerializeField]
        private GameObject m_reminder;

        [Header("Paging")]
        [SerializeField]
        private int m_pageSize = 5;

        [SerializeField]
        private GameObject m_pageContent;

        [SerializeField]
        private UIButtonGroup m_pageIndicatorContainer;

        [SerializeField]
        private GameObject m_pageIndicatorTemplate;

        [SerializeField]
        [EventRef]
        private string m_pageAudio;

        [SerializeField]
        [EventRef]
        private string m_nonOptionalAudio;

        [Header("Spinning")]
        [SerializeField]
        [EventRef]
        private string m_spinCWAudio;

        [SerializeField]
        [EventRef]
        private string m_spinCCWAudio;

        /// <summary>
        /// Static, so every instance shares this list, and each Initialize refills it.
        /// </summary>
        private static List<ItemData> sItems = new List<ItemData>();

        private int mPageIndex;

        private Sprite mDefaultSlotIcon;

        /// <summary>
        /// Rounds up: 12 items with page size 5 give 2 + 1 = 3 pages, and 10 items give exactly 2.
        /// </summary>
        private int PageCount => sItems.Count / m_pageSize + ((MathExtensions.Mod(sItems.Count, m_pageSize) > 0) ? 1 : 0);

        /// <summary>
        /// Index in sItems of the current page's first item; page index 2 with size 5 starts at 10.
        /// </summary>
        private int StartingIndex => mPageIndex * m_pageSize;

        public ItemData Item
        {
            get;
            private set;
        }

        public bool Ready
        {
            get;
            private set;
        }

        /// <summary>
        /// When false, a cancel plays a refusal sound instead of closing.
        /// </summary>
        public bool Optional
        {
            get;
            private set;
        }

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);
            // The prefab's slot icon is kept so Update can fall back to it for slots without an
            // icon.
            mDefaultSlotIcon = m_target.sprite;
            // Popups placed low on screen switch the animator to state 1.
            if (RectTransform.anchoredPosition.y < -100f)
            {
                Animator.SetInteger("state", 1);
            }
            m_listItemTemplate.gameObject.SetActive(value: false);
            // Opening animation: the ring turns a full circle while its radius tweens back to the
            // prefab's radius. Ready becomes true only when the radius tween completes.
            m_container.transform.DORotate(Vector3.forward * 360f, 0.25f, RotateMode.LocalAxisAdd);
            DOTween.To(() => m_container.Radius, delegate (float x)
            {
                m_container.Radius = x;
            }, m_container.Radius, 0.25f).OnComplete(delegate
            {
                Ready = true;
            });
            // This is set after the tween is created, so the tween's end value is the original
            // radius and it starts from zero.
            m_container.Radius = 0f;
            ChooseItemData popupData = data as ChooseItemData;
            owner.GetItems(sItems);
            // An item is dropped when the popup is for an altar and the item isn't allowed there,
            // or when its hint shares no bits with the requested hint.
            sItems.RemoveAll((ItemData element) => popupData.altar && !element.AllowOnAltar || (element.Hint & popupData.hint) == 0);
            if (sItems.Count > 0)
            {
                Optional = popupData.optional;
                m_pageContent.SetActive(PageCount > 1);
                // The loop starts at 1, so one indicator is instantiated for each page after the
                // first.
                for (int i = 1; i < PageCount; i++)
                {
                    Object.Instantiate(m_pageIndicatorTemplate, m_pageIndicatorContainer.transform);
                }
                m_reminder.SetActive(value: false);
                PopulateData();
            }
            else
            {
                // With nothing to choose, the popup can always be cancelled. The list template is
                // destroyed and nulled; the paging and spin methods do nothing because sItems is
                // empty.
                Optional = true;
                m_reminder.SetActive(value: true);
                m_content.SetActive(value: false);
                m_target.gameObject.SetActive(value: false);
                m_pageContent.SetActive(value: false);
                Object.Destroy(m_listItemTemplate.gameObject);
                m_listItemTemplate = null;
            }
            RegisterEvent(UIEvent.EventType.Closed, OnClosed);
            Game.Instance.Simulation.Pause();
        }

        protected override void Update()
        {
            base.Update();
            // Details refresh only while an entry is selected and no hint has been set.
            if (!(m_container.SelectedItem != null) || !string.IsNullOrEmpty(Hint))
            {
                return;
            }
            ChooseItemListItem component = m_container.SelectedItem.GetComponent<ChooseItemListItem>();
            if (!(component != null))
            {
                return;
            }
            m_nameText.LocID = component.Item.DisplayName;
            ChooseItemData chooseItemData = mData as ChooseItemData;
            // The cost text is hidden when costType is zero.
            m_costText.gameObject.SetActive(chooseItemData.costType != 0);
            List<ResourceManager.Resource> costs = component.Item.GetCosts(chooseItemData.costType);
            m_costText.Text = ResourceManager.ToString(costs, 1f, chooseItemData.costModifierKeys, chooseItemData.costModifierKeys);
            // The slot text is shown only for items with a slot other than "none".
            m_slotText.gameObject.SetActive(!string.IsNullOrEmpty(component.Item.Slot) && component.Item.Slot != "none");
            SlotData slotData = GameData.Instance.Slots.Find((SlotData element) => element.Slot == component.Item.Slot);
            if (slotData != null)
            {
                // Blessings and minor curses put the status effect level of the owner's copy of
                // the item into the slot text, using level 1 when it has no status effect.
                if (component.Item.IsBlessing || (component.Item.IsCurse && component.Item.IsMinor))
                {
                    StatusEffectExt extension = mOwner.GetItem(component.Item).GetExtension<StatusEffectExt>();
                    m_slotText.Text = Localizer.instance.FormatLocString(slotData.LocID, (extension != null) ? extension.Level : 1);
                }
                else
                {
                    m_slotText.LocID = slotData.LocID;
                }
                m_slotText.Color = slotData.Color;
                // Slots without an icon restore the prefab's default sprite.
                m_target.sprite = ((slotData.Icon != null) ? slotData.Icon : mDefaultSlotIcon);
            }
            m_descriptionText.LocID = component.Item.Description;
            m_flavorText.LocID = component.Item.Flavor;
        }

        public override void Shutdown()
        {
            base.Shutdown();
            Game.Instance.Simulation.Unpause();
        }

        public override void Close(string hint = "")
        {
            // A cancel on a non-optional popup is refused with a sound and the popup stays open;
            // every other hint closes normally.
            if (hint == CancelHint && !Optional)
            {
                RuntimeManager.PlayOneShot(m_nonOptionalAudio);
            }
            else
            {
                base.Close(hint);
            }
        }

        private void OnClosed(UIEvent uiEvent)
        {
            // The closing animation mirrors the opening: a full reverse turn while the radius
            // shrinks to zero. Each list item is then shut down.
            m_container.transform.DORotate(Vector3.forward * -360f, 0.25f, RotateMode.LocalAxisAdd).SetRelative();
            DOTween.To(() => m_container.Radius, delegate (float x)
            {
                m_container.Radius = x;
            }, 0f, 0.25f);
            ChooseItemListItem[] componentsInChildren = m_container.GetComponentsInChildren<ChooseItemListItem>();
            foreach (ChooseItemListItem chooseItemListItem in componentsInChildren)
            {
                chooseItemListItem.Shutdown();
            }
        }

        private void PopulateData()
        {
            // The ring is emptied and refilled with at most m_pageSize entries starting at
            // StartingIndex. For example, 12 items on page index 2 give entries 10 and 11.
            m_container.transform.ClearChildrenImmediate();
            for (int i = 0; i < m_pageSize && i + StartingIndex < sItems.Count; i++)
            {
                ChooseItemListItem chooseItemListItem = Object.Instantiate(m_listItemTemplate, m_container.transform);
                ItemData item = sItems[i + StartingIndex];
                chooseItemListItem.Initialize(item);
            }
            m_container.Layout();
            // Highlights the indicator for the current page.
            m_pageIndicatorContainer.Select(mPageIndex);
        }

        public void Choose()
        {
            if (m_container.SelectedItem != null)
            {
                ChooseItemListItem component = m_container.SelectedItem.GetComponent<ChooseItemListItem>();
                if (component != null)
                {
                    Item = component.Item;
                    Close(ConfirmHint);
                }
            }
        }

        public void PageRight()
        {
            if (sItems.Count > 0)
            {
                RuntimeManager.PlayOneShot(m_pageAudio);
                // Paging wraps: right from the last page goes to page 0, and left from page 0 goes
                // to the last page.
                mPageIndex = ((mPageIndex >= PageCount - 1) ? 0 : (mPageIndex + 1));
                m_container.ClearSpin();
                PopulateData();
            }
        }

        public void PageLeft()
        {
            if (sItems.Count > 0)
            {
                RuntimeManager.PlayOneShot(m_pageAudio);
                mPageIndex = ((mPageIndex <= 0) ? (PageCount - 1) : (mPageIndex - 1));
                m_container.ClearSpin();
                PopulateData();
            }
        }

        public void SpinCW()
        {
            // A spin request is ignored while any tween on the ring's transform is running.
            if (sItems.Count > 0 && !DOTween.IsTweening(m_container.transform))
            {
                RuntimeManager.PlayOneShot(m_spinCWAudio);
                m_container.SpinCW();
            }
        }

        public void SpinCCW()
        {
            if (sItems.Count > 0 && !DOTween.IsTweening(m_container.transform))
            {
                RuntimeManager.PlayOneShot(m_spinCCWAudio);
                m_container.SpinCCW();
            }
        }
    }
}
