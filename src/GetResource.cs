/*
 * Behavior-tree action that reads how many of m_resource the target's InventoryExt holds,
 * optionally stores that count, and succeeds only when the count is positive.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class GetResource : Action
    {
        [SerializeField, RequiredField]
        SharedEntity m_target;

        [SerializeField, ResourceRefKey]
        ResourceData m_resource;

        [SerializeField, SharedRequired]
        SharedInt m_output;

        public override TaskStatus OnUpdate()
        {
            InventoryExt extension = m_target.Value.GetExtension<InventoryExt>();
            if (extension != null)
            {
                int resourceCount = extension.GetResource(m_resource);

                // The output is optional, so an unset shared variable is skipped while the count
                // still decides the result.
                if (!m_output.IsNone)
                {
                    m_output.SetValue(resourceCount);
                }


                // A count of 0 or less fails, and so does a target with no InventoryExt.
                return (resourceCount <= 0) ? TaskStatus.Failure : TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
