/*
 * Handles input for the prayer popup, but only once it reports Ready. A press of either confirm
 * action presses the selected UIButton. A release clicks it only if DoPointerUp succeeds, and
 * either case ends the tick. Cancel closes the popup with "cancel". The sum of two input axes
 * spins it clockwise or counterclockwise. PopupContext.Tick is not invoked, so every action is
 * handled here.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Landetor
{
    public class PrayPopupContext : PopupContext
    {
        [SerializeField]
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        protected int m_confirmActionSecondary = 58;

        public override void Tick(SimulationPlayer player)
        {
            PrayPopup p = mPopup as PrayPopup;
            if (p.Ready)
            {
                // Either action id counts as confirm, so two bindings drive the same button.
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
                            // A click fires only when the release completes a press, which
                            // DoPointerUp reports.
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
                    p.Close("cancel");
                }

                // The sign of the summed axes picks the direction. For example, 0.5 and -0.2 give
                // 0.3, which spins clockwise. A sum of exactly zero spins nothing.
                float lMove = player.Input.GetAxis(27) + player.Input.GetAxis(2);
                if (lMove > 0.0f)
                {
                    p.SpinCW();
                }
                else if (lMove < 0.0f)
                {
                    p.SpinCCW();
                }
            }
        }
    }
}
