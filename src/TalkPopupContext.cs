using Rewired;
using UnityEngine;

namespace Landetor
{
    [RequireComponent(typeof(TalkPopupBase))]
    public class TalkPopupContext : PopupContext
    {
        [SerializeField]
        [ActionIdProperty (typeof(RewiredConsts.Action))]
        protected int m_interactAction = 58;

        public override void Tick(SimulationPlayer player)
        {
            TalkPopupBase talkPopup = mPopup as TalkPopupBase;

            // Any mouse button advances the dialogue as well as confirm or interact.
            if (player.Input.GetButtonDown(m_confirmAction) || player.Input.GetButtonDown(m_interactAction) || (player.Input.controllers.hasMouse && player.Input.controllers.Mouse.GetAnyButtonDown()))
            {
                talkPopup.Advance();
            }
            else if (player.Input.GetButtonDown(m_cancelAction))
            {
                // When canceling, we want to cancel a question being asked if waiting for an answer, or answer the default question...
                // Otherwise we don't want to do anything.

                if (talkPopup.IsWaitingForAnswer)
                {
                    // Cancel is ignored when the popup is neither waiting for an answer nor a
                    // question.
                    talkPopup.Cancel();
                }
                else if(talkPopup.IsQuestion)
                {
                    talkPopup.AdvanceToQuestion();
                    // Returns so base.Tick does not also handle this cancel press.
                    return;
                }
            }

            base.Tick(player);
        }
    }
}
