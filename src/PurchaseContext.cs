/*
 * Lets the player buy an item by pressing "jump": the item is picked up for the avatar and this
 * context is removed. Activate and Deactivate open and close the purchase popup around it.
 */
using UnityEngine;

namespace Landetor
{
    public class PurchaseContext : PeonAvatarControllerContext
    {
        [SerializeField]
        private Popup m_popup;
        private Popup m_popupInstance;

        public override void Tick(SimulationPlayer player)
        {
            ItemExt itemExt = gameObject.GetComponent<ItemExt>();
            if( itemExt != null && player.Input.GetButtonDown("jump"))
            {             
                itemExt.Pickup(player.Avatar, false, string.Empty);

                // The context is removed right after the pickup, so one press buys at most once.
                Game.Instance.InputSystem.RemoveContext(player.ID, this);
            } 
            else
            {
                base.Tick(player);
            }
        }

        public override void Activate(SimulationPlayer player)
        {
            base.Activate(player);

            m_popupInstance = Game.Instance.PopupManager.CreatePopup(m_popup, GetComponent<Entity>(), player.Avatar, transform.position, null);
        }

        public override void Deactivate(SimulationPlayer player)
        {
            base.Deactivate(player);

            // This expects Activate to have run first, since the instance is not null-checked.
            m_popupInstance.Close("");
        }
    }
}
