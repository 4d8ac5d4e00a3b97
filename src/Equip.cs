using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Puts a copy of the equipment prefab into the target's slot. A potion goes into the potion
    /// belt with the given HP, as a restored save's potions do.
    /// </summary>
    [TaskCategory("Landetor")]
    public class Equip : Action
    {
        [SerializeField, RequiredField]
        private SharedEntity m_target = null;
        [SerializeField, RequiredField]
        private SharedEntity m_equipment = null;
        [SerializeField, SlotKey]
        private SharedString m_slot = null;
        [SerializeField]
        private SharedInt m_currentHP = null;

        public override TaskStatus OnUpdate()
        {
            var inventory = m_target.Value.GetExtension<InventoryExt>();
            var equipment = m_equipment.Value.GetComponent<EquipmentExt>();
            if (inventory != null && equipment != null)
            {
                if (m_slot.Value == InventoryExt.slot_potion)
                {
                    // Fails when the belt has no usable slot and no active potion to swap out.
                    if (inventory.EquipPotion(equipment, m_currentHP.Value))
                    {
                        return TaskStatus.Success;
                    }
                }
                else if (inventory.EquipEquipment(equipment, m_slot.Value) != null)
                {
                    return TaskStatus.Success;
                }
            }
            return TaskStatus.Failure;
        }
    }
}
