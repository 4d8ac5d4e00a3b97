/*
 * Turns one player's input into actions on a ChooseItemPopup, and only once the popup reports
 * Ready. A fresh push on the page axis flips pages. Confirm press and release are passed to the
 * selected UIButton, cancel closes the popup, and two spin axes rotate it. A confirm press, or a
 * release that the button accepts, returns early, so cancel and spin are not checked on that tick.
 */
namespace Landetor
{
  using Rewired;
  using UnityEngine;
  using UnityEngine.EventSystems;

  public class ChooseItemPopupContext : PopupContext
  {
    [SerializeField, ActionIdProperty(typeof(RewiredConsts.Action))]
    protected int m_pageAction = 30;

    [SerializeField, ActionIdProperty(typeof(RewiredConsts.Action))]
    protected int m_confirmActionSecondary = 58;

    public override void Tick(SimulationPlayer player)
    {
      ChooseItemPopup popup = mPopup as ChooseItemPopup;

      if (popup.Ready)
      {
        float pageInput = player.Input.GetAxis(m_pageAction);
        float oldPageInput = player.Input.GetAxisPrev(m_pageAction);

        // Paging fires only on the tick the axis leaves zero, so holding the stick pages once;
        // e.g. previous 0, current 0.7 gives PageRight, and the next tick with 0.7 and 0.7 does
        // nothing.
        if (oldPageInput == 0.0f && pageInput != 0.0f)
        {
          if (pageInput > 0)
          {
            popup.PageRight();
          }
          else if (pageInput < 0)
          {
            popup.PageLeft();
          }
        }

        // Press and release are handled apart so the button goes through the same down/up cycle as
        // a pointer. DoClick is raised only when DoPointerUp returns true.
        if (player.Input.GetButtonDown(m_confirmAction) || player.Input.GetButtonDown(m_confirmActionSecondary))
        {
          if (EventSystem.current.currentSelectedGameObject != null)
          {
            UIButton button = EventSystem.current.currentSelectedGameObject.GetComponent<UIButton>();

            if (button != null)
            {
              button.DoPointerDown();
              return;
            }
          }
        }

        if (player.Input.GetButtonUp(m_confirmAction) || player.Input.GetButtonUp(m_confirmActionSecondary))
        {
          if (EventSystem.current.currentSelectedGameObject != null)
          {
            UIButton button = EventSystem.current.currentSelectedGameObject.GetComponent<UIButton>();

            if (button != null)
            {
              if (button.DoPointerUp())
              {
                button.DoClick();
                return;
              }
            }
          }
        }

        if (player.Input.GetButtonDown(m_cancelAction))
        {
          popup.Close("cancel");
        }

        // Axes 27 and 2 are summed, so equal and opposite input gives zero and neither spin runs.
        // Unlike paging, spin repeats every tick while held.
        float spin = player.Input.GetAxis(27) +
                     player.Input.GetAxis(2);

        if (spin > 0.0f)
        {
          popup.SpinCW();
        }
        else if (spin < 0.0f)
        {
          popup.SpinCCW();
        }
      }
    }
  }
} // Landetor
