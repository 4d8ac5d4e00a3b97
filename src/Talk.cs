/*
 * Action that shows a localized speech popup for a target entity and waits until the player
 * dismisses it. OnStart closes the target's open popups, turns on its talking animation, builds
 * the popup from the prefab chosen by style, formats the text with the arguments, and records
 * where the target was facing. OnUpdate keeps the target turned toward the avatar while the popup
 * is open. When the popup is done, OnUpdate restores facing, turns off the animation and maps the
 * popup result to Success or Failure. OnEnd then clears the argument buffer for the next run.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Talk : Action
    {
        [SharedRequired, SerializeField]
        private SharedEntity m_avatar = null;
        [RequiredField, SerializeField]
        private SharedEntity m_target = null;
        [SerializeField]
        private LocID m_locID;
        [SerializeField]
        private bool m_faceTarget = true;
        [SerializeField]
        private bool m_restoreFacing = true;
        [SerializeField]
        private List<SharedVariable> m_arguments = new List<SharedVariable>();
        [SerializeField]
        private TalkStyle m_style = TalkStyle.Default;
        public enum TalkStyle
        {
            Default,
            Note
        }

        private TalkPopupBase mPopup;
        /// <summary>
        /// Reused across runs and cleared in OnEnd, so arguments from one conversation do not carry
        /// into the next.
        /// </summary>
        private List<object> mArgs = new List<object>();
        private Vector3 mForward;
        private FacingExt mFacingExt;

        /// <summary>
        /// Static prefabs are loaded once for the class and shared by every Talk task.
        /// </summary>
        private static Popup kTalkPopupPrefab = Resources.Load<Popup>("UI/Popups/Dialog/TalkPopup");
        private static Popup kNotePopupPrefab = Resources.Load<Popup>("UI/Popups/Dialog/NotePopup");

        public override void OnStart()
        {
            base.OnStart();
            Game.Instance.PopupManager.CloseAllPopups(m_target.Value);
            m_target.Value.SetAnimationState("talking", true);
            // Both Default and Note use the same creation call and differ only in which prefab is
            // passed.
            mPopup = Game.Instance.PopupManager.CreatePopup(m_style == TalkStyle.Default ? kTalkPopupPrefab : kNotePopupPrefab, null, m_avatar.Value, m_target.Value.Position, m_target.Value) as TalkPopupBase;
            foreach (var arg in m_arguments)
            {
                // Each shared variable is turned into a string through ToString before formatting.
                mArgs.Add(arg.ToString());
            }
            var text = Localizer.instance.FormatLocString(m_locID, mArgs.ToArray());
            mPopup.SetData(text, m_target.Value);
            mFacingExt = m_target.Value.GetExtension<FacingExt>();
            if (mFacingExt != null)
            {
                // Stores a world point one forward step ahead rather than a direction, so LookAt
                // can restore it later. Example: position (2,0,3) with forward (0,0,1) gives
                // (2,0,4).
                mForward = m_target.Value.Position + mFacingExt.Forward;
            }
            var interactable = m_target.Value.GetExtension<InteractableExt>();
            if (interactable != null)
            {
                interactable.Urgent = false;
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (mFacingExt != null && m_faceTarget && m_avatar.Value != null)
            {
                // The direction is recomputed every tick, so the target keeps turning toward an
                // avatar that moves.
                mFacingExt.LookTowards(m_avatar.Value.Position - m_target.Value.Position);
            }
            if (mPopup.IsDone)
            {
                if (mFacingExt != null && m_restoreFacing)
                {
                    mFacingExt.LookAt(mForward);
                }
                m_target.Value.SetAnimationState("talking", false);
                // Any popup result other than Success fails the task.
                if (mPopup.Result != TalkPopupBase.ResultType.Success)
                {
                    return TaskStatus.Failure;
                }
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            // Without this, each rerun would append new arguments after the old ones and shift the
            // format placeholders.
            mArgs.Clear();
        }
    }
}
