/*
 * Action task that removes an item from the target in two steps. It first looks for the item as a
 * status effect through HealthExt, then as equipment through InventoryExt. The first removal that
 * succeeds writes the entity it produced into the dropped-output variable and returns Success.
 * Otherwise, or when the data is not an ItemData, the task returns Failure and the output is left
 * as it was.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Removes the specified Relic/Blessing/Curse from the target.  Returns Failure if the target doesn't have the specified item.
    /// </summary>
    [TaskCategory("Landetor")]
    [TaskDescriptionAttribute("Removes the specified Relic/Blessing/Curse from the target.  Returns Failure if the target doesn't have the specified item.")]
    public class RemoveItem : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [SerializeField] private SharedDataObject m_data;
        /// <summary>
        /// Defaults to true, so removals drop the item unless this is changed.
        /// </summary>
        [SerializeField] private SharedBool m_drop = true;
        [SerializeField] private SharedBool m_force;
        [SharedRequired]
        [SerializeField] private SharedEntity m_droppedOutput;

        public override TaskStatus OnUpdate()
        {
            var health = m_target.Value.GetExtension<HealthExt>();
            var inv = m_target.Value.GetExtension<InventoryExt>();
            var data = m_data.Value as ItemData;

            if (data != null)
            {
                // Test if the item is a status effect
                var statusEffect = health != null ? health.GetStatusEffect(data) : null;
                if (statusEffect != null)
                {
                    Entity newEntity;
                    // If this removal reports false, the task does not stop; control falls through
                    // to the equipment lookup.
                    if (health.RemoveStatusEffect(statusEffect.Entity, m_force.Value, m_drop.Value, out newEntity))
                    {
                        m_droppedOutput.SetValue(newEntity);
                        return TaskStatus.Success;
                    }
                }

                // Test if the item is an eqipment
                var equipment = inv.GetEquipment(data);
                if (equipment != null)
                {
                    Entity newEntity;
                    // Unlike the status-effect path, no force flag is passed here.
                    if (inv.RemoveEquipment(equipment.Entity, m_drop.Value, out newEntity))
                    {
                        m_droppedOutput.SetValue(newEntity);
                        return TaskStatus.Success;
                    }
                }
            }

            return TaskStatus.Failure;
        }
    }
}
