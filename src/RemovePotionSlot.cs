/*
 * Action task that asks the target's InventoryExt to remove its potion slot. Both branches return
 * Success, so a target without an inventory also counts as success, with nothing changed.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Removes the potion slot (if any) from the target Entity.
    /// </summary>
    [TaskCategory("Landetor")]
    public class RemovePotionSlot : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;

        public override TaskStatus OnUpdate()
        {
            var inv = m_target.Value.GetExtension<InventoryExt>();

            if (inv != null)
            {
                inv.RemovePotionSlot();
                return TaskStatus.Success;
            }

            return TaskStatus.Success;
        }
    }
}
