/*
 * Action task that asks the target's InventoryExt to remove the equipment slot named by the shared
 * key at the given group index. Success only when the inventory exists and RemoveEquipmentSlot
 * reports true; otherwise Failure.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Removes a slot by key from the target Entity.
    /// </summary>
    [TaskCategory("Landetor")]
    public class RemoveEquipmentSlot : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [SlotKeyAttribute, SerializeField] private SharedString m_slot;
        [SerializeField] private SharedInt m_groupIndex;

        public override TaskStatus OnUpdate()
        {
            var inv = m_target.Value.GetExtension<InventoryExt>();

            if (inv != null)
            {
                if(inv.RemoveEquipmentSlot(m_slot.Value, m_groupIndex.Value))
                {
                    return TaskStatus.Success;
                }
            }

            return TaskStatus.Failure;
        }
    }
}
