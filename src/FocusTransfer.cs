/*
 * Acts as a Selectable that passes selection on. When it is selected, the next LateUpdate selects
 * the first listed Selectable whose object is active in the hierarchy. If none is active, the
 * selection stays here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landetor
{
  public class FocusTransfer : Selectable
  {
    [SerializeField]
    private List<Selectable> m_focusables;
    private bool mNeedsUpdate;

    public override void OnSelect(BaseEventData eventData)
    {
      this.mNeedsUpdate = true;
    }

    /// <summary>
    /// The handoff happens here, outside the OnSelect callback, one frame phase later.
    /// </summary>
    private void LateUpdate()
    {
      if (!this.mNeedsUpdate)
        return;
      this.mNeedsUpdate = false;
      foreach (Selectable current in this.m_focusables)
      {
        if (current.gameObject.activeInHierarchy)
        {
          EventSystem.current.SetSelectedGameObject(current.gameObject);
          break;
        }
      }
    }
  }
}
