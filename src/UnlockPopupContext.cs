using Rewired;
using UnityEngine;

namespace Landetor
{
    /// <summary>
    /// Drives the unlock popup once it is Ready. A page-axis tilt turns one page, the summed move
    /// axes spin it, a dedicated action hides the explanation, and then base handling runs.
    /// </summary>
    public class UnlockPopupContext : PopupContext
    {
        [SerializeField]
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        protected int m_pageAction = 30;

        [SerializeField]
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        protected int m_closeExplanationAction = 61;

        public override void Tick(SimulationPlayer player)
        {
            UnlockPopup p = mPopup as UnlockPopup;

            if (p.Ready)
            {
                float lPage = player.Input.GetAxis(m_pageAction);
                float lPagePrev = player.Input.GetAxisPrev(m_pageAction);
                // A page turns only when the axis leaves zero, so holding it turns once. For
                // example, a previous value of 0 and a current value of 0.8 gives PageRight, and
                // the next frame at 0.8 does nothing.
                if (lPagePrev == 0.0f && lPage != 0.0f)
                {
                    if (lPage > 0.0f)
                    {
                        p.PageRight();
                    }
                    else if (lPage < 0.0f)
                    {
                        p.PageLeft();
                    }
                }

                // The sign of the summed axes picks the spin direction, and a sum of zero spins
                // nothing.
                float lMove = player.Input.GetAxis(27) + player.Input.GetAxis(2);
                if (lMove > 0.0f)
                {
                    p.SpinCW();
                }
                else if (lMove < 0.0f)
                {
                    p.SpinCCW();
                }

                if (player.Input.GetButtonDown(m_closeExplanationAction))
                {
                    p.HideExplanation();
                }

                // Base popup handling runs only while the popup is Ready.
                base.Tick(player);
            }
        }
    }
}
