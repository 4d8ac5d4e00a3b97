/*
 * Turns player input into actions on a WarpPopup once it is Ready. Confirm press and release go to
 * the selected UIButton, cancel closes the popup, and two spin axes rotate it. A confirm press, or
 * an accepted release, returns early, so cancel and spin are skipped on that tick.
 */
namespace Landetor
{
  using Rewired;
  using UnityEngine;
  using UnityEngine.EventSystems;

  public class WarpPopupContext : PopupContext
  {
    [SerializeField, ActionIdProperty(typeof(RewiredConsts.Action))]
    protected int m_confirmActionSecondary = 58;

    public override void Tick(SimulationPlayer player)
    {
      WarpPopup popup = mPopup as WarpPopup;

      if (popup.Ready)
      {
        // The press gives the selected button its pointer-down state; the matching release below
        // raises DoClick only when DoPointerUp returns true.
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

        // Axes 27 and 2 are summed, so opposite input cancels out, and spin repeats every tick
        // while held.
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
