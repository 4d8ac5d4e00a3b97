/*
 * Shows a prompt popup while this context is active and routes player input to it. Activate
 * creates the Prompt and listens for its Closed event, which nulls the reference. Deactivate
 * closes the prompt only if it is still open. Tick lets the interact action press and click the
 * selected UIButton. Cancel either uninteracts through the entity's InteractableExt or removes
 * this context directly. Any other input falls through to the base avatar controller.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Landetor
{
    public class PromptContext : PeonAvatarControllerContext
    {
        [SerializeField]
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        private int m_interactAction = 58;
        [SerializeField]
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        private int m_cancelAction = 33;

        [SerializeField]
        protected Popup m_promptPopup;

        /// <summary>
        /// This stays null before Activate and after the popup closes, which is how Deactivate
        /// avoids closing it twice.
        /// </summary>
        protected Prompt mPrompt = null;

        public override void Tick(SimulationPlayer player)
        {
            if (player.Input.GetButtonDown(m_interactAction))
            {
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    UIButton button = EventSystem.current.currentSelectedGameObject.GetComponent<UIButton>();
                    if (button != null)
                    {
                        button.DoPointerDown();
                        // Returning here skips the cancel check and base.Tick for the frame in
                        // which a button was pressed.
                        return;
                    }
                }
            }

            if (player.Input.GetButtonUp(m_interactAction))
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
                // The GameObject must carry an Entity, because its extensions are queried without
                // a null check on the entity.
                Entity entity = GetComponent<Entity>();
                InteractableExt interactable = entity.GetExtension<InteractableExt>();
                // When an interactable exists, leaving goes through its Uninteract state rather
                // than removing the context here.
                if (interactable != null)
                    interactable.Interact(player.Avatar, InteractableExt.InteractionState.Uninteract);
                else
                    Game.Instance.InputSystem.RemoveContext(player.ID, this);
            }
            else
            {
                // Base avatar handling runs only on frames without cancel.
                base.Tick(player);
            }
        }

        public override void Activate(SimulationPlayer player)
        {
            base.Activate(player);

            Entity entity = GetComponent<Entity>();
            mPrompt = Game.Instance.PopupManager.CreatePopup(m_promptPopup, entity, player.Avatar, transform.position, entity) as Prompt;
            mPrompt.RegisterEvent(UIEvent.EventType.Closed, OnClosed);
        }

        public override void Deactivate(SimulationPlayer player)
        {
            base.Deactivate(player);

            if(mPrompt != null)
                mPrompt.Close("");
        }

        void OnClosed(UIEvent uiEvent)
        {
            mPrompt = null;
        }
    }
}
