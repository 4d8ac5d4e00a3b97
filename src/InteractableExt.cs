/*
 * Tracks which entity is interacting with this one and drives highlighting, an urgent popup and
 * use. Interact pairs an interactor with this entity by pushing an optional InputContext for that
 * player and fires Interact events. It also records the entity id in a static list shared by all
 * instances, and UpdateHighlight then highlights only the newest entry. Process shows an urgent
 * popup after a short delay while nobody interacts. PostProcess and Shutdown release the
 * interactor.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class InteractableExt : Extension
    {
        public enum PromptType { Primary, Secondary }
        public enum InteractionState { Interact, Uninteract }

        [SerializeField, Restorable] bool m_interactive = true;
        [SerializeField, Restorable] bool m_urgent = false;
        /// <summary>
        /// Seconds spent urgent with no popup and no interactor.
        /// </summary>
        [Restorable] float mPopupTimer;

        /// <summary>
        /// Ids of entities currently being interacted with, across all instances, in the order
        /// those interactions began.
        /// </summary>
        static List<int> sInteractions = new List<int>();

        Popup mPopup;
        Entity mInteractor;

        [BehaviorProperty] public bool Useable { get; set; } = true;
        [BehaviorProperty] public bool Interactive { get => m_interactive; set => m_interactive = value; }
        [BehaviorProperty] public bool Urgent { get => m_urgent; set => m_urgent = value; }

        //--- MonoBehaviour ---

        void OnDisable()
        {
            // Removes this entity's id from the shared list when it is disabled.
            sInteractions.Remove(Entity.Id);
        }

        //--- Extension ---

        public override void Process()
        {
            if (m_urgent && mPopup == null && mInteractor == null)
            {
                mPopupTimer += Time.deltaTime;
                // The popup appears once 0.25 s have accumulated, and the timer resets after it is
                // created.
                if (mPopupTimer > 0.25f)
                {
                    var popupTemplate = Resources.Load<Popup>("UI/Popups/Urgent/UrgentPopup");
                    mPopup = Game.Instance.PopupManager.CreatePopup(popupTemplate, Entity, Entity.kNone, transform.position, Entity);
                    mPopupTimer = 0f;
                }
                return;
            }

            // Once urgency ends or an interactor arrives, any open popup is closed.
            if (!m_urgent || mInteractor != null)
            {
                if (mPopup != null)
                    mPopup.Close();
            }
        }

        public override void PostProcess()
        {
            // Releases the interactor if Interactive was switched off while it was interacting.
            if (mInteractor != null && !m_interactive)
                Interact(mInteractor, InteractionState.Uninteract);
        }

        public override void Shutdown()
        {
            if (mInteractor != null)
                Interact(mInteractor, InteractionState.Uninteract);

            if (mPopup != null)
            {
                mPopup.Close();
                mPopup = null;
            }

            sInteractions.Remove(Entity.Id);
        }

        //--- Public ---

        public bool Interact(Entity interactor, InteractionState state)
        {
            var inputContext = GetComponent<InputContext>();

            // An Interact call on a non-interactive entity falls through to return false.
            if (state == InteractionState.Interact && m_interactive)
            {
                // A second Interact while another entity is already interacting changes nothing
                // but still returns true.
                if (mInteractor == null)
                {
                    // If the input context cannot be added for the interactor's player, the
                    // interaction is not recorded, though true is still returned.
                    if (inputContext == null || Game.Instance.InputSystem.AddContext(interactor.PlayerID, inputContext))
                    {
                        mInteractor = interactor;
                        Entity.FireEvent(new EntityEvent.Interact(transform.position, interactor, state));
                        Entity.SetAnimationState("highlight", true);
                        sInteractions.Add(Entity.Id);
                        UpdateHighlight();
                    }
                }
                return true;
            }

            if (state == InteractionState.Uninteract)
            {
                // Uninteract always returns true; state is cleared only when the context is
                // removed or there is none.
                if (inputContext == null || Game.Instance.InputSystem.RemoveContext(interactor.PlayerID, inputContext))
                {
                    mInteractor = null;
                    Entity.FireEvent(new EntityEvent.Interact(transform.position, interactor, state));
                    Entity.SetAnimationState("highlight", false);
                    sInteractions.Remove(Entity.Id);
                    UpdateHighlight();
                }
                return true;
            }

            return false;
        }

        public void Prompt(Entity prompter, PromptType promptType)
        {
            // Being prompted clears urgency, which lets Process close the urgent popup.
            Urgent = false;
            Entity.FireEvent(new EntityEvent.Prompted(transform.position, prompter, promptType));
        }

        public bool Use(Entity used)
        {
            var cost = Entity.GetExtension<CostExt>();
            // Refused when not Useable, or when a CostExt exists and its Charge fails; in either
            // case no Used event fires.
            if (!Useable || (cost != null && !cost.Charge(used)))
                return false;

            Entity.FireEvent(new EntityEvent.Used(transform.position, used));
            return true;
        }

        //--- Private ---

        void UpdateHighlight()
        {
            // Only the last entry keeps its highlight: with ids [5, 9], entity 9 is highlighted
            // and 5 is not. Ids with no live entity are skipped.
            if (sInteractions.Count > 0)
            {
                for (int i = 0; i < sInteractions.Count; ++i)
                {
                    var entity = Game.Instance.Simulation.GetEntityByID(sInteractions[i]);
                    if (entity != null)
                        entity.SetAnimationState("highlight", i == sInteractions.Count - 1);
                }
            }
        }
    }
}
