/*
 * Action task that tells the target's InventoryExt to set the assigned ResourceData to the shared
 * amount. Success when the target has an inventory; otherwise Failure with nothing changed.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Sets the Resource key on the target Entity's InventoryExt to the amount.
    /// </summary>
    [TaskCategory("Landetor")]
    public class SetResource : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;
        [ResourceRefKeyAttribute, SerializeField] private ResourceData m_resource;
        [SerializeField] private SharedInt m_amount;

        public override TaskStatus OnUpdate()
        {
            var inv = m_target.Value.GetExtension<InventoryExt>();
            if (inv != null)
            {
                inv.SetResource(m_resource, m_amount.Value);
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
