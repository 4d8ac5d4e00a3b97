/*
 * Action that removes the equipment in a given slot from a target's inventory. It can optionally
 * mark the item to drop, and it writes the removed entity to a shared output.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Unequip : Action
    {
        [SerializeField, RequiredField]
        private SharedEntity m_target = null;
        [SerializeField, SlotKey]
        private SharedString m_slot = null;
        [SerializeField]
        private SharedBool m_drop = null;
        [SerializeField, SharedRequired]
        private SharedEntity m_droppedOutput = null;

        public override TaskStatus OnUpdate()
        {
            var inventory = m_target.Value.GetExtension<InventoryExt>();
            if (inventory != null)
            {
                var equipment = inventory.GetEquipment(m_slot.Value);
                if (equipment != null)
                {
                    // AutoDrop is set before unequipping so the flag is already in place when the
                    // item comes off.
                    equipment.AutoDrop = m_drop.Value;
                }
                // Success depends on UnequipEquipment, even when GetEquipment found nothing.
                if (inventory.UnequipEquipment(m_slot.Value, 0, out var removed))
                {
                    // The output is written only on success, and on failure it keeps its previous
                    // value.
                    m_droppedOutput.SetValue(removed);
                    return TaskStatus.Success;
                }
            }
            return TaskStatus.Failure;
        }
    }
}
