/*
 * Builds the option list for the UIDropdown passed as popup data, with one UIButton per option:
 * the template itself becomes the first item and clones of it become the rest. Clicking an item
 * writes its index back to the dropdown and closes the popup. Focusing an item tweens the scroll
 * view so the item stays in view. Initialize must run first, because it fills mListItems, which
 * OnClick relies on.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landetor
{
  public class DropdownPopup : Popup
  {
    [SerializeField]
    private UIButton m_listItemTemplate;
    [SerializeField]
    private RectTransform m_container;
    [SerializeField]
    private RectTransform m_layout;
    [SerializeField]
    private ScrollRect m_scrollRect;
    [SerializeField]
    private float m_scrollPadding = 10f;
    private float mScrollSpeed;
    private List<UIButton> mListItems = new List<UIButton>();

    public override void Initialize(object data, Entity owner)
    {
      base.Initialize(data, owner);
      UIDropdown dropdown = this.Data as UIDropdown;
      // The popup takes the dropdown's width and its Height value.
      this.m_container.sizeDelta = new Vector2(dropdown.RectTransform.rect.width, dropdown.Height);
      UIButton uiButton = (UIButton) null;
      for (int index = 0; index < dropdown.Options.Count; ++index)
      {
        // On the first pass uiButton is still null, so the template object is used directly; later
        // passes clone it into the layout, so three options give the template plus two clones.
        uiButton = !((Object) uiButton == (Object) null) ? Object.Instantiate<UIButton>(this.m_listItemTemplate, (Transform) this.m_layout, false) : this.m_listItemTemplate;
        uiButton.Selected = dropdown.SelectedIndex == index;
        uiButton.name = string.Format("ListItem{0}", (object) index);
        uiButton.OnClicked.AddListener(new UnityEngine.Events.UnityAction<UIButton>(this.OnClick));
        uiButton.OnFocused.AddListener(new UnityEngine.Events.UnityAction<UIButton>(this.OnFocus));
        this.mListItems.Add(uiButton);
        LocalizedText componentInChildren = uiButton.GetComponentInChildren<LocalizedText>();
        if ((Object) componentInChildren != (Object) null)
        {
          UIDropdown.Option option = dropdown.Options[index];
          if (option.locID != Localizer.InvalidLocID)
            componentInChildren.LocID = option.locID;
          else
            componentInChildren.Text = option.text;
        }
      }
      // Forces item rects into their final positions now, because OnFocus reads their offsets.
      LayoutRebuilder.ForceRebuildLayoutImmediate(this.m_layout);
      foreach (UIButton mListItem in this.mListItems)
      {
        if (mListItem.Selected)
          EventSystem.current.SetSelectedGameObject(mListItem.gameObject, (BaseEventData) null);
      }
      // Until this line mScrollSpeed is 0, so a scroll tween started while the selected item is
      // being set has zero duration.
      this.mScrollSpeed = 0.1f;
    }

    private void OnClick(UIButton button)
    {
      (this.Data as UIDropdown).SelectedIndex = this.mListItems.IndexOf(button);
      this.Close("");
    }

    private void OnFocus(UIButton button)
    {
      RectTransform component = button.GetComponent<RectTransform>();
      float scrollPosition = 1f;
      // The item's lower edge is measured against the viewport height minus padding. For example,
      // offsetMin.y -500, viewport 300 and padding 10 give distanceBelow 210. If the content is
      // 800 tall, 210 / (800-300-10) ≈ 0.43, so the scroll position becomes about 0.57. Items that
      // already fit keep position 1, the top.
      float distanceBelow = (float) -((double) component.offsetMin.y + (double) this.m_scrollRect.viewport.rect.height - (double) this.m_scrollPadding);
      if (distanceBelow > 0.0)
        scrollPosition = 1f - Mathf.Clamp01(distanceBelow / (this.m_scrollRect.content.sizeDelta.y - this.m_scrollRect.viewport.rect.height - this.m_scrollPadding));
      this.m_scrollRect.DOVerticalNormalizedPos(scrollPosition, this.mScrollSpeed, false);
    }
  }
}
